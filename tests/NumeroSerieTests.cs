/*
 * The tests cover the round trip from generating a serial to decrypting it, the reset of type and
 * client when a serial is refused, keeping a serial in the registry key named after the library's
 * company and product, and VerifierNumeroSerie driving the entry form when no serial is stored.
 * NumeroSerie keeps static state and the tests share one registry key, so the assembly-wide
 * attribute turns off parallel test runs.
 */
using System;
using System.Windows.Forms;
using CALRITRA.Compagnons.Partagees;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALRITRA.Compagnons.Partagees.Tests
{
	public class NumeroSerieTests
	{
		[Fact]
		public void UnNumeroGenereSeRelitAvecSonTypeEtSonClient()
		{
			// 0x1234 is 4660, the client code expected back after decryption.
			string numero = NumeroSerie.GenererNumeroSerie(NSTypeLicence.VenteInterdite, 'A', 0x1234);

			// A serial is 16 uppercase hexadecimal digits.
			Assert.Matches("^[0-9A-F]{16}$", numero);
			Assert.True(NumeroSerie.DecrypterNumeroSerie(numero, 'A'));
			Assert.Equal(NSTypeLicence.VenteInterdite, NumeroSerie.TypeLicence);
			Assert.Equal(0x1234, NumeroSerie.CodeClient);
		}

		[Theory]
		[InlineData("autre code")]
		[InlineData("pas hexadécimal")]
		[InlineData("longueur impaire")]
		public void UnNumeroRefuseLaisseEvaluationEtZero(string cas)
		{
			string numero = NumeroSerie.GenererNumeroSerie(NSTypeLicence.UtilisateurFinal, 'A', 77);
			char code = 'A';
			if (cas == "autre code") code = 'B';
			// Replacing the first two digits with letters outside 0-F keeps the length at 16 but
			// breaks the hexadecimal form, while Substring(1) leaves 15 characters.
			if (cas == "pas hexadécimal") numero = "XY" + numero.Substring(2);
			if (cas == "longueur impaire") numero = numero.Substring(1);
			// A serial read just before leaves its type and client, which the refusal must reset.
			NumeroSerie.DecrypterNumeroSerie(NumeroSerie.GenererNumeroSerie(NSTypeLicence.UtilisateurFinal, 'A', 9), 'A');

			Assert.False(NumeroSerie.DecrypterNumeroSerie(numero, code));
			Assert.Equal(NSTypeLicence.Evaluation, NumeroSerie.TypeLicence);
			Assert.Equal(0, NumeroSerie.CodeClient);
		}

		[Fact]
		public void LeNumeroEnregistreSeRelitDuRegistre()
		{
			try
			{
				Assert.True(NumeroSerie.EnregistrerNumeroSerie("ENREGISTRE-PAR-UN-TEST"));
				// Numero is cleared so that LireNumeroSerie can only succeed by reading the value
				// back from the registry.
				NumeroSerie.Numero = "";

				Assert.True(NumeroSerie.LireNumeroSerie());
				Assert.Equal("ENREGISTRE-PAR-UN-TEST", NumeroSerie.Numero);
				Assert.Equal("ENREGISTRE-PAR-UN-TEST", Cle().GetValue("Numéro de série"));
			}
			finally
			{
				EffacerCle();
			}
		}

		[Fact]
		public void SansNumeroLaVerificationDemandeEtEnregistreLEvaluation()
		{
			// The key is deleted first so that no serial is stored and the entry form must appear.
			EffacerCle();
			string vu = null;
			try
			{
				bool resultat = false;
				Ecran.Piloter(() => resultat = NumeroSerie.VerifierNumeroSerie('A', null),
					f => { vu = f.GetType().Name; Ecran.Cocher(f, "rdbEvaluation"); },
					f => Ecran.Cliquer(f, "btnValider"));

				Assert.Equal("IUNumeroSerie", vu);
				Assert.True(resultat);
				// Choosing evaluation is expected to store an empty serial.
				Assert.Equal("", Cle().GetValue("Numéro de série"));
			}
			finally
			{
				EffacerCle();
			}
		}

		[Fact]
		public void SansNumeroAnnulerRendFaux()
		{
			EffacerCle();
			bool resultat = true;
			Ecran.Piloter(() => resultat = NumeroSerie.VerifierNumeroSerie('A', null),
				f => Ecran.Cliquer(f, "btnAnnuler"));

			Assert.False(resultat);
			// Cancelling is expected to write nothing, so the key stays absent and OpenSubKey
			// returns null.
			Assert.Null(Cle());
		}

		private static RegistryKey Cle()
		{
			return Registry.LocalMachine.OpenSubKey(
				"Software\\" + Ecran.Societe + "\\" + Ecran.Produit);
		}

		private static void EffacerCle()
		{
			using (RegistryKey societe = Registry.LocalMachine.OpenSubKey("Software\\" + Ecran.Societe, true))
			{
				// With false as its second argument, DeleteSubKeyTree does not throw when the
				// product key is already missing.
				if (societe != null) societe.DeleteSubKeyTree(Ecran.Produit, false);
			}
		}
	}
}
