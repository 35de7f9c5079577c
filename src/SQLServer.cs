/*
 * Lists the SQL Server instances visible on the network and the databases on one server, using the
 * ODBC browse-connect functions imported from odbc32.dll. Both members follow the same sequence:
 * allocate an environment handle, switch it to ODBC 3 behaviour, allocate a connection handle,
 * call SQLBrowseConnect once with an empty buffer to learn the required length and again with a
 * buffer of that length, then release the handles in finally. The browse result is parsed with a
 * regular expression that pulls out the brace-enclosed, comma-separated list of choices. Any
 * failure returns null instead of throwing.
 */
namespace CALRITRA.Compagnons.Partagees
{
	using System;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Classe statique d'aide à l'utilisation de SQL Server.
	/// </summary>
	public class SQLServer
	{
		/// <summary>
		/// Liste des noms des serveurs SQL sur le réseau local. Si aucun
		/// serveur n'est trouvé ou si une erreur survient, on récupère null.
		/// Si seulement l'un des serveurs n'est pas disponible, on récupère
		/// quand même sa désignation.
		/// </summary>
		public string[] Serveurs
		{
			get
			{
				// Recherche de la liste des serveurs SQL.
				IntPtr gestionnaireEnvironnement = IntPtr.Zero;
				IntPtr gestionnaireServeur = IntPtr.Zero;
				// Only the driver is named, so the browse step is still incomplete and the driver
				// answers SQL_NEED_DATA with the attributes it still needs, SERVER among them.
				string chaineConnection = "DRIVER=SQL Server";
				StringBuilder serveurs = new StringBuilder(0);
				// Filled by the first browse call with the length of the result, then used to size
				// the buffer for the second call.
				short tailleRequiseServeur = 0;
				try
				{
					if (SQLServer.SQLAllocHandle(SQLServer.SQL_HANDLE_ENV,
						IntPtr.Zero, out gestionnaireEnvironnement) !=
						SQLServer.SQL_SUCCESS)
					{
						throw new Exception("Impossible d'allouer le " +
							"gestionnaire d'environnement SQL.");
					}
					if (SQLServer.SQLSetEnvAttr(gestionnaireEnvironnement,
						SQLServer.SQL_ATTR_ODBC_VERSION,
						SQLServer.SQL_OV_ODBC3, 0) != SQLServer.SQL_SUCCESS)
					{
						throw new Exception("Impossible de modifier " +
							"l'environnement SQL.");
					}
					if (SQLServer.SQLAllocHandle(SQLServer.SQL_HANDLE_DBC,
						gestionnaireEnvironnement, out gestionnaireServeur) !=
						SQLServer.SQL_SUCCESS)
					{
						throw new Exception("Impossible de contacter les serveurs SQL.");
					}
					// With a buffer length of 0 this call only reports the required length;
					// SQL_NEED_DATA is the expected answer because the connection is not complete
					// yet.
					if (SQLServer.SQLBrowseConnect(gestionnaireServeur,
						chaineConnection, (short)chaineConnection.Length, serveurs, 0,
						out tailleRequiseServeur) !=
						SQLServer.SQL_NEED_DATA)
					{
						throw new Exception("Impossible de contacter les serveurs SQL.");
					}
					serveurs = new StringBuilder(tailleRequiseServeur);
					if (SQLServer.SQLBrowseConnect(gestionnaireServeur,
						chaineConnection, (short)chaineConnection.Length, serveurs,
						tailleRequiseServeur, out tailleRequiseServeur) !=
						SQLServer.SQL_NEED_DATA)
					{
						throw new Exception("Impossible de contacter les serveurs SQL.");
					}
				}
				catch (Exception)
				{
					return null;
				}
				finally
				{
					// Runs on every path, including when the handles are still IntPtr.Zero; return
					// codes are ignored here. The connection is released before the environment it
					// was allocated from.
					SQLServer.SQLDisconnect(gestionnaireServeur);
					SQLServer.SQLFreeHandle(SQLServer.SQL_HANDLE_DBC,
						gestionnaireServeur);
					SQLServer.SQLFreeHandle(SQLServer.SQL_HANDLE_ENV,
						gestionnaireEnvironnement);
				}
				// For an input such as "SERVER:Serveur={A,B};UID:...", the lazy match stops at the
				// first closing brace after SERVER:, so group 1 is "A,B" and Split gives { "A",
				// "B" }. The trailing .+ needs at least one character after that brace.
				Regex regex = new Regex(".*SERVER:.+?\\{(.+?)\\}.+",
					RegexOptions.None);
				// No match, including an empty pair of braces since (.+?) needs one character,
				// yields null.
				if (regex.IsMatch(serveurs.ToString()))
				{
					return regex.Match(serveurs.ToString()).Groups[1].Value.
						Split(',');
				}
				return null;
			}
		}

		/// <summary>
		/// Renvoie la liste des bases de données sur le serveur spécifié en
		/// paramètre. Si aucune base n'est trouvée ou si une erreur survient,
		/// on récupère null. Si seulement l'un des serveurs n'est pas
		/// disponible, on récupère quand même sa désignation.
		/// </summary>
		/// <param name="serveur">Nom du serveur dont on veut connaître les
		/// bases.</param>
		/// <returns>Renvoie la liste des bases de données sur le serveur
		/// spécifié en paramètre.</returns>
		public string[] Bases(string serveur, string utilisateur,
			string motPasse)
		{
			// Recherche de la liste des bases du serveur SQL passé en
			// paramètre.
			IntPtr gestionnaireEnvironnement = IntPtr.Zero;
			IntPtr gestionnaireServeur = IntPtr.Zero;
			// Each value is wrapped in braces with any closing brace doubled, so "a}b" becomes
			// "{a}}b}" and a value containing ';' or '}' stays a single attribute. A null argument
			// is written as an empty value.
			string chaineConnection = "DRIVER=SQL Server;" +
				"SERVER={" + (serveur ?? "").Replace("}", "}}") + "};" +
				"UID={" + (utilisateur ?? "").Replace("}", "}}") + "};" +
				"PWD={" + (motPasse ?? "").Replace("}", "}}") + "};";
			StringBuilder bases = new StringBuilder(0);
			short tailleRequiseBase = 0;
			try
			{
				if (SQLServer.SQLAllocHandle(SQLServer.SQL_HANDLE_ENV,
					IntPtr.Zero, out gestionnaireEnvironnement) !=
					SQLServer.SQL_SUCCESS)
				{
					throw new Exception("Impossible d'allouer le " +
						"gestionnaire d'environnement SQL.");
				}
				if (SQLServer.SQLSetEnvAttr(gestionnaireEnvironnement,
					SQLServer.SQL_ATTR_ODBC_VERSION,
					SQLServer.SQL_OV_ODBC3, 0) != SQLServer.SQL_SUCCESS)
				{
					throw new Exception("Impossible de modifier " +
						"l'environnement SQL.");
				}
				if (SQLServer.SQLAllocHandle(SQLServer.SQL_HANDLE_DBC,
					gestionnaireEnvironnement, out gestionnaireServeur) !=
					SQLServer.SQL_SUCCESS)
				{
					throw new Exception("Impossible de contacter les serveurs SQL.");
				}
				// Only an empty user name turns on Windows integrated security, and it must be set
				// before browsing. A null utilisateur does not satisfy this test even though the
				// connection string writes it as empty.
				if (utilisateur == "" && SQLServer.SQLSetConnectAttr(
					gestionnaireServeur, SQLServer.SQL_COPT_SS_INTEGRATED_SECURITY,
					SQLServer.SQL_IS_ON, 0) != SQLServer.SQL_SUCCESS)
				{
					throw new Exception("Impossible d'utiliser l'identification " +
						"par Windows.");
				}
				// With server and credentials supplied, the driver's remaining request is expected
				// to include DATABASE with the list of bases.
				if (SQLServer.SQLBrowseConnect(gestionnaireServeur,
					chaineConnection, (short)chaineConnection.Length, bases,
					0, out tailleRequiseBase) !=
					SQLServer.SQL_NEED_DATA)
				{
					throw new Exception("Impossible de contacter les serveurs SQL.");
				}
				bases = new StringBuilder(tailleRequiseBase);
				if (SQLServer.SQLBrowseConnect(gestionnaireServeur,
					chaineConnection, (short)chaineConnection.Length, bases,
					tailleRequiseBase, out tailleRequiseBase) !=
					SQLServer.SQL_NEED_DATA)
				{
					throw new Exception("Impossible de contacter les serveurs SQL.");
				}
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				SQLServer.SQLDisconnect(gestionnaireServeur);
				SQLServer.SQLFreeHandle(SQLServer.SQL_HANDLE_DBC,
					gestionnaireServeur);
				SQLServer.SQLFreeHandle(SQLServer.SQL_HANDLE_ENV,
					gestionnaireEnvironnement);
			}
			// Same parsing as for servers, applied to the DATABASE entry: "DATABASE:Base={x,y}..."
			// gives { "x", "y" }.
			Regex regex = new Regex(".*DATABASE:.+?\\{(.+?)\\}.+",
				RegexOptions.None);
			if (regex.IsMatch(bases.ToString()))
			{
				return regex.Match(bases.ToString()).Groups[1].Value.
					Split(',');
			}
			return null;
		}

		#region Fonctions externes

		/// <summary>
		/// Every imported function returns an ODBC return code as a short, compared against
		/// SQL_SUCCESS or SQL_NEED_DATA by the callers.
		/// </summary>
		[DllImport("odbc32.dll")]
		private static extern short SQLAllocHandle(short HandleType,
			IntPtr InputHandle, out IntPtr OutputHandlePtr);
		[DllImport("odbc32.dll")]
		private static extern short SQLSetEnvAttr(IntPtr EnvironmentHandle,
			int Attribute, int ValuePtr, int StringLength);
		[DllImport("odbc32.dll")]
		private static extern short SQLSetConnectAttr(IntPtr ConnectionHandle,
			int Attribute, int ValuePtr, int StringLength);
		[DllImport("odbc32.dll")]
		private static extern short SQLBrowseConnect(IntPtr ConnectionHandle,
			string InConnectionString, short StringLength1,
			StringBuilder OutConnectionString,
			short BufferLength, out short StringLength2Ptr);
		[DllImport("odbc32.dll")]
		private static extern short SQLDisconnect(IntPtr ConnectionHandle);
		[DllImport("odbc32.dll")]
		private static extern short SQLFreeHandle(short HandleType, IntPtr Handle);

		#endregion

		#region Constantes

		/// <summary>
		/// Values passed to or compared with the ODBC calls; SQL_NEED_DATA (99) is the only result
		/// accepted from SQLBrowseConnect, SQL_SUCCESS (0) from the allocation and attribute calls.
		/// </summary>
		private const short SQL_ATTR_ODBC_VERSION = 200;
		private const short SQL_COPT_SS_INTEGRATED_SECURITY = 1203;
		private const int SQL_OV_ODBC3 = 3;
		private const int SQL_IS_ON = 1;
		private const short SQL_SUCCESS = 0;
		private const short SQL_NEED_DATA = 99;
		private const int SQL_HANDLE_ENV = 1;
		private const int SQL_HANDLE_DBC = 2;
		private const int SQL_NULL_HANDLE = 0;
		private const int SQL_NULL_HENV = 0;
		private const int SQL_NULL_HDBC = 0;

		#endregion
	}
}
