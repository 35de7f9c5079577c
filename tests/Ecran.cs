using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CALRITRA.Compagnons.Partagees;
using Xunit;

namespace CALRITRA.Compagnons.Partagees.Tests
{
	/// <summary>
	/// Drives modal dialogs from the test's own thread, as a user would, under the Xvfb display.
	/// </summary>
	internal static class Ecran
	{
		/// <summary>
		/// The names that the library gives to Application.CompanyName and ProductName. Under the
		/// test host there is no entry assembly, so Mono takes them from the calling assembly: the
		/// library's own, not the tests'.
		/// </summary>
		public static readonly string Societe = typeof(NumeroSerie).Assembly
			.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
		public static readonly string Produit = typeof(NumeroSerie).Assembly
			.GetCustomAttribute<AssemblyProductAttribute>().Product;

		/// <summary>
		/// Calls appel, which shows a modal dialog, and hands the visible form on top to each step
		/// in turn, one step a tick; a dialog still open 10 s after the last step is closed.
		/// </summary>
		public static void Piloter(Action appel, params Action<Form>[] etapes)
		{
			int faites = 0, tours = 0;
			Exception erreur = null;
			using (Timer minuterie = new Timer { Interval = 250 })
			{
				minuterie.Tick += (s, e) =>
				{
					Form dessus = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
					if (dessus == null) return;
					if (faites == etapes.Length || erreur != null)
					{
						if (++tours > 40) dessus.Close();
						return;
					}
					Action<Form> etape = etapes[faites++];
					dessus.BeginInvoke(new Action(() =>
					{
						try { etape(dessus); }
						catch (Exception ex) { erreur = ex; dessus.Close(); }
					}));
				};
				minuterie.Start();
				appel();
			}
			if (erreur != null) throw new Exception("Étape " + faites + " : " + erreur.Message, erreur);
			Assert.Equal(etapes.Length, faites);
		}

		public static T Controle<T>(Form f, string nom) where T : Control
		{
			return (T)f.Controls.Find(nom, true).Single();
		}

		public static void Cliquer(Form f, string nom)
		{
			Control c = Controle<Control>(f, nom);
			if (c is Button) ((Button)c).PerformClick();
			else Appeler(c, "OnClick", EventArgs.Empty);
		}

		public static void Cocher(Form f, string nom, bool coche = true)
		{
			Control c = Controle<Control>(f, nom);
			if (c is RadioButton) ((RadioButton)c).Checked = coche;
			else ((CheckBox)c).Checked = coche;
		}

		/// <summary>
		/// Follows the label's first link and gives back the text that the link covers.
		/// </summary>
		public static string SuivreLien(Form f, string nom)
		{
			LinkLabel etiquette = Controle<LinkLabel>(f, nom);
			LinkLabel.Link lien = etiquette.Links[0];
			Appeler(etiquette, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(lien));
			return etiquette.Text.Substring(lien.Start, lien.Length);
		}

		private static void Appeler(Control c, string methode, EventArgs e)
		{
			c.GetType().GetMethod(methode, BindingFlags.Instance | BindingFlags.NonPublic, null,
				new[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}
	}
}
