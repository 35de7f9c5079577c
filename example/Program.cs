using System;
using System.Windows.Forms;
using CALRITRA.Compagnons.Partagees;

namespace CALRITRA.Compagnons.Partagees.Exemple
{
	/// <summary>
	/// Example product of the library: checks its serial number at start, warns when it runs as
	/// an evaluation or not-for-resale version, lists the SQL servers and the databases of the
	/// chosen one, and shows an error through the standard dialog.
	/// </summary>
	public class Program : Form
	{
		private const char CodeCompagnon = 'E';

		private readonly ListBox lstServeurs = new ListBox { Dock = DockStyle.Left, Width = 150 };
		private readonly ListBox lstBases = new ListBox { Dock = DockStyle.Fill };
		private readonly Button btnErreur = new Button { Dock = DockStyle.Bottom, Text = "Provoquer une erreur" };

		public Program()
		{
			Text = Application.ProductName;
			Controls.Add(lstBases);
			Controls.Add(lstServeurs);
			Controls.Add(btnErreur);
			lstServeurs.SelectedIndexChanged += (s, e) =>
				lstBases.DataSource = new SQLServer().Bases((string)lstServeurs.SelectedItem, "", "");
			lstServeurs.DataSource = new SQLServer().Serveurs;
			btnErreur.Click += btnErreur_Click;
			Shown += Program_Shown;
		}

		[STAThread]
		public static void Main()
		{
			Program fenetre = new Program();
			if (NumeroSerie.VerifierNumeroSerie(CodeCompagnon, fenetre))
			{
				Application.Run(fenetre);
			}
		}

		private void Program_Shown(object sender, EventArgs e)
		{
			if (NumeroSerie.TypeLicence == NSTypeLicence.Evaluation)
			{
				new VersionEvaluation("30 jours d'essai.").ShowDialog(this);
			}
			else if (NumeroSerie.TypeLicence == NSTypeLicence.VenteInterdite)
			{
				new VersionVenteInterdite().ShowDialog(this);
			}
		}

		private void btnErreur_Click(object sender, EventArgs e)
		{
			try
			{
				lstBases.Items[lstBases.Items.Count].ToString();
			}
			catch (Exception ex)
			{
				MessageErreur.Afficher(ex);
			}
		}
	}
}
