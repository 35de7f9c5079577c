using CALRITRA.Compagnons.Partagees;
using Xunit;

namespace CALRITRA.Compagnons.Partagees.Tests
{
	/// <summary>
	/// Runs against the stand-in "SQL Server" driver and MariaDB that stubs/setup-sql brings up.
	/// </summary>
	public class SQLServerTests
	{
		[Fact]
		public void LesServeursSontCeuxQueLePiloteConnait()
		{
			Assert.Equal(new[] { "localhost" }, new SQLServer().Serveurs);
		}

		[Fact]
		public void LesBasesSontCellesQueVoitLeCompte()
		{
			// The driver follows the databases with the server's languages, in braces too.
			Assert.Equal(new[] { "compagnons", "information_schema" },
				new SQLServer().Bases("localhost", "compagnon", "compagnon"));
		}

		[Fact]
		public void UnMotDePasseFauxDonneNull()
		{
			Assert.Null(new SQLServer().Bases("localhost", "compagnon", "faux"));
		}

		[Fact]
		public void UnUtilisateurVideDonneLesBasesDuCompteIntegre()
		{
			string[] bases = new SQLServer().Bases("localhost", "", "");

			Assert.Contains("compagnons", bases);
			Assert.Contains("mysql", bases);
		}
	}
}
