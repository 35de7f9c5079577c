/*
 * Each test drives a library dialog through Ecran.Piloter, where every step gets the visible form
 * on top, reads its controls by name and clicks or checks them, and the assertions run once the
 * modal call has returned. The error-dialog test follows the details and copy links and checks the
 * form's text, height and the clipboard. Both warning tests share Avertir, which also checks that
 * following the link writes its text to a temporary journal file. The serial-entry tests check
 * that a refused entry shows a message box and leaves the entry form open for another try.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CALRITRA.Compagnons.Partagees;
using Xunit;

namespace CALRITRA.Compagnons.Partagees.Tests
{
	public class DialoguesTests
	{
		[Fact]
		public void LErreurMontreLeMessageInterneSesDetailsEtLesCopie()
		{
			// The exception is really thrown and caught so that it has a stack trace and an inner
			// exception; a merely constructed exception has a null StackTrace, which the EndsWith
			// check below relies on.
			Exception exception = null;
			try
			{
				// The inner ArgumentException is wrapped by the outer one, and the checks expect
				// the inner message in the message box and the outer message as an extra line in
				// the details.
				try { throw new ArgumentException("interne"); }
				catch (Exception e) { throw new InvalidOperationException("externe", e); }
			}
			catch (Exception e) { exception = e; }
			string titre = null, message = null, details = null, copie = null;
			// The height is taken before and after the details link is clicked, so that the test
			// can check that the form grows.
			int hauteur = 0, deplie = 0;
			// These start at the opposite of their expected values, so the assertions pass only if
			// the second step really read the controls.
			bool lienActif = true, detailsVisibles = false;

			Ecran.Piloter(() => MessageErreur.Afficher(exception),
				f =>
				{
					titre = f.Text;
					message = Ecran.Controle<TextBox>(f, "txtMessage").Text;
					hauteur = f.Height;
					Ecran.Cliquer(f, "llblInformations");
				},
				f =>
				{
					deplie = f.Height;
					lienActif = Ecran.Controle<LinkLabel>(f, "llblInformations").Enabled;
					detailsVisibles = Ecran.Controle<TextBox>(f, "txtInformations").Visible;
					details = Ecran.Controle<TextBox>(f, "txtInformations").Text;
					Ecran.Cliquer(f, "llblCopier");
				},
				f =>
				{
					// The clipboard is read one tick after Copier was clicked, in the next step.
					copie = Clipboard.GetText();
					Ecran.Cliquer(f, "llblFermer");
				});

			// Ecran.Produit is the library's product name, because the title comes from the
			// library's assembly.
			Assert.Equal(Ecran.Produit, titre);
			Assert.Equal("interne", message);
			// Source names the test assembly, because the inner exception was thrown from test
			// code, and the outer message follows the inner one on its own line.
			Assert.StartsWith("Source : CALRITRA.Compagnons.Partagees.Tests" + Environment.NewLine
				+ "Exception : System.ArgumentException" + Environment.NewLine
				+ "Message : interne" + Environment.NewLine + "externe" + Environment.NewLine
				+ "Pile des appels : " + Environment.NewLine, details);
			Assert.EndsWith(exception.StackTrace, details);
			Assert.True(deplie > hauteur);
			Assert.True(detailsVisibles);
			Assert.False(lienActif);
			Assert.Equal(details, copie);
		}

		[Fact]
		public void LAvertissementDEvaluationNommeLeProduitEtLaRestriction()
		{
			// The restriction is given without a final period; the second label is expected to
			// append it after "Cette version est limitée : ".
			string[] textes = Avertir(new VersionEvaluation("30 jours d'essai"));

			Assert.Equal("Vous utilisez une VERSION D'EVALUATION du " + Ecran.Produit, textes[0]);
			Assert.Equal("Cette version est limitée : 30 jours d'essai", textes[1]);
		}

		[Fact]
		public void LAvertissementDeVenteInterditeNommeLeProduit()
		{
			string[] textes = Avertir(new VersionVenteInterdite());

			Assert.Equal("Vous utilisez une VERSION DE DEMONSTRATION interdite à la revente du "
				+ Ecran.Produit, textes[0]);
		}

		/// <summary>
		/// Shows the warning over an owner, follows its link, closes it with Fermer, and gives back
		/// the texts of its first two labels.
		/// </summary>
		private static string[] Avertir(Form avertissement)
		{
			// GetTempFileName creates an empty file, so a non-zero length later shows that
			// following the link wrote to it.
			string journal = Path.GetTempFileName();
			// The journal path is passed through this environment variable, and the link's text is
			// expected to be written to that file once the link is followed.
			Environment.SetEnvironmentVariable("XDG_OPEN_JOURNAL", journal);
			string[] textes = null;
			string lien = null;
			bool icone = false;
			// The owner is shown before ShowDialog(proprietaire) so that the warning opens over a
			// visible form, and the using block disposes it afterwards.
			using (Form proprietaire = new Form())
			{
				proprietaire.Show();
				Ecran.Piloter(() => avertissement.ShowDialog(proprietaire),
					f =>
					{
						textes = new[] { Ecran.Controle<Label>(f, "lblAvertissement1").Text,
							Ecran.Controle<Label>(f, "lblAvertissement2").Text };
						icone = Ecran.Controle<PictureBox>(f, "picIcone").Image != null;
						lien = Ecran.SuivreLien(f, "lblAvertissement3");
					},
					f => Ecran.Cliquer(f, "btnFermer"));
			}

			Assert.Equal(DialogResult.Cancel, avertissement.DialogResult);
			Assert.False(avertissement.Visible);
			Assert.True(icone);
			Assert.Equal("www.logiciels-demo.example", lien);
			// The loop waits up to 50 × 100 ms = 5 s for the journal to become non-empty, because
			// the write may land after the dialog has already closed.
			for (int i = 0; i < 50 && new FileInfo(journal).Length == 0; i++) Thread.Sleep(100);
			Assert.Equal("www.logiciels-demo.example", File.ReadAllText(journal).Trim());
			return textes;
		}

		[Fact]
		public void UnePartieCourteAvertitPuisLEvaluationValide()
		{
			// Reading a VenteInterdite serial first moves TypeLicence away from Evaluation, so the
			// last assertion shows that choosing evaluation really set it.
			NumeroSerie.DecrypterNumeroSerie(
				NumeroSerie.GenererNumeroSerie(NSTypeLicence.VenteInterdite, 'A', 1), 'A');
			IUNumeroSerie saisie = new IUNumeroSerie('A');
			string avertissement = null;
			bool resteOuvert = false;

			Ecran.Piloter(() => saisie.ShowDialog(),
				f =>
				{
					// Only three characters in the first part make a short part, which is expected
					// to bring up a message box titled with the product name.
					Ecran.Controle<TextBox>(f, "txtNS1").Text = "ABC";
					Ecran.Cliquer(f, "btnValider");
				},
				f => { avertissement = f.GetType().Name + " " + f.Text; f.Close(); },
				f =>
				{
					// After the message box closes, the entry form is expected to be on top again,
					// still open.
					resteOuvert = f == saisie;
					Ecran.Cocher(f, "rdbEvaluation");
					Ecran.Cliquer(f, "btnValider");
				});

			Assert.Equal("MessageBoxForm " + Ecran.Produit, avertissement);
			Assert.True(resteOuvert);
			Assert.Equal(DialogResult.OK, saisie.DialogResult);
			Assert.Equal(NSTypeLicence.Evaluation, NumeroSerie.TypeLicence);
		}

		[Fact]
		public void UnNumeroQuAucunCodeNeValideEstRefuse()
		{
			// The serial is generated for code 'C' while the form accepts only 'A' and 'B', so no
			// accepted code validates it.
			string autreCode = NumeroSerie.GenererNumeroSerie(NSTypeLicence.UtilisateurFinal, 'C', 5);
			IUNumeroSerie saisie = new IUNumeroSerie(new List<char> { 'A', 'B' });
			// The current serial is expected to be split into four parts of four characters in
			// txtNS1 to txtNS4.
			saisie.NumeroSerieActuel = autreCode;
			string[] parties = null;
			string avertissement = null;
			bool resteOuvert = false;

			Ecran.Piloter(() => saisie.ShowDialog(),
				f =>
				{
					parties = new[] { "txtNS1", "txtNS2", "txtNS3", "txtNS4" }.Select(
						n => Ecran.Controle<TextBox>(f, n).Text).ToArray();
					Ecran.Cliquer(f, "btnValider");
				},
				f => { avertissement = f.GetType().Name; f.Close(); },
				f =>
				{
					resteOuvert = f == saisie;
					// The test expects that Valider with chkJAccepte unchecked ends the dialog
					// with Cancel.
					Ecran.Cocher(f, "chkJAccepte", false);
					Ecran.Cliquer(f, "btnValider");
				});

			Assert.Equal(new[] { autreCode.Substring(0, 4), autreCode.Substring(4, 4),
				autreCode.Substring(8, 4), autreCode.Substring(12, 4) }, parties);
			// NumeroSerieSaisi is expected to hold the four parts joined back together even though
			// the serial was refused.
			Assert.Equal(autreCode, saisie.NumeroSerieSaisi);
			Assert.Equal("MessageBoxForm", avertissement);
			Assert.True(resteOuvert);
			Assert.Equal(DialogResult.Cancel, saisie.DialogResult);
		}
	}
}
