namespace CALRITRA.Compagnons.Partagees
{
    using System;
    using System.IO;
    using System.Text;
    using Microsoft.Win32;
    using System.Windows.Forms;
    using System.Security.Cryptography;

    /// <summary>
    /// Classe statique permettant de crypter, décrypter, générer des numéros de
    /// séries d'CALRITRA.
    /// </summary>
    public class NumeroSerie
    {
        /// <summary>
        /// Génère un numéro de série pour CALRITRA.
        /// </summary>
        /// <param name="typeLicence">Type de numéro de série à générer.</param>
        /// <param name="codeCompagnon">Code du compagnon du numéro de série à
        /// générer. Ce code doit être présent dans le numéro de série sinon la
        /// validation du numéro de série échouera.</param>
        /// <param name="codeClient">Code du client du numéro de série à
        /// générer.</param>
        /// <returns>Le numéro de série généré.</returns>
        /// <exception cref="CryptographicException">Le numéro de série ne
        /// peut pas être généré.</exception>
        public static string GenererNumeroSerie(NSTypeLicence typeLicence,
			char codeCompagnon, ushort codeClient)
        {
            // Constitution du contenu du numéro de série.
            string numeroSerie = ((int)typeLicence).ToString() +
                codeCompagnon + codeClient.ToString("x").PadLeft(4, '0');

            // Cryptage du numéro de série avec le fournisseur de services
            // cryptographiques.
            RC2CryptoServiceProvider cryptographie = null;
            // Each holder stays null until created, so the finally block releases only what
            // exists.
            ICryptoTransform cryptageau = null;
            MemoryStream flux = null;
            CryptoStream fluxCrypteur = null;
            try
            {
                // Création du fournisseur de services cryptographiques.
                cryptographie = new RC2CryptoServiceProvider();

                // Création d'un cryptograhte à partir du fournisseur de
                // services cryptographiques.
                cryptageau = cryptographie.CreateEncryptor(cle,
                    vecteurInitialisation);

                flux = new MemoryStream();
                fluxCrypteur = new CryptoStream(flux, cryptageau,
                    CryptoStreamMode.Write);

                // Cryptage du numéro de série (flux d'octets) avec le
                // cryptographe.
                ASCIIEncoding ascii = new ASCIIEncoding();
                // numeroSerie.Length equals the byte count because ASCII gives one byte per
                // character. For example, type 2, code 'A' and client 255 give "2A00ff", which is
                // 6 bytes.
                fluxCrypteur.Write(ascii.GetBytes(numeroSerie), 0, numeroSerie.Length);
                // RC2 works on 8-byte blocks, so those 6 bytes are padded to one block and end up
                // as 16 hex characters.
                fluxCrypteur.FlushFinalBlock();

                // On transforme l'octet crypté en hexadécimal pour avoir un
                // numéro de série compréhensible par l'utilisateur.
                numeroSerie = "";
                byte[] mots = flux.ToArray();
                foreach (byte mot in mots)
                {
                    // PadLeft keeps exactly two digits per byte, so 0x0A becomes "0a".
                    // DecrypterNumeroSerie reads the text back in pairs and depends on this.
                    numeroSerie += mot.ToString("x").PadLeft(2, '0');
                }

                // On retourne le numéro de série.
                return numeroSerie.ToUpper();
            }
            finally
            {
                // On détruit les valeurs temporaires du cryptage du numéro de
                // série.
                if (cryptographie != null)
                {
                    cryptographie.Clear();
                }
                if (cryptageau != null)
                {
                    cryptageau.Dispose();
                }
                try
                {
                    // The crypto stream is closed before the memory stream it writes to.
                    if (fluxCrypteur != null)
                    {
                        fluxCrypteur.Close();
                    }
                    if (flux != null)
                    {
                        flux.Close();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Valide le numéro de série d'CALRITRA enregistré dans la base de
        /// registre à l'emplacement prévu. Si un numéro de série n'est pas
        /// enregistré ou s'il est invalide, il est demandé à l'utilisateur de
        /// saisir un nouveau numéro valide.
		/// Ces numéros sont lus dans la clé de registre :
		/// "Software\&lt;nom de la société&gt;\&lt;nom du compagnon&gt;".
        /// </summary>
		/// <param name="codeCompagnon">Code du compagnon figurant dans son
		/// numéro de série.</param>
		/// <param name="proprietaire">Fenêtre propriétaire de la fenêtre de
		/// saisie du numéro de série ou null.</param>
        /// <returns>true si le numéro de série est valide, sinon false.</returns>
        public static bool VerifierNumeroSerie(char codeCompagnon,
			IWin32Window proprietaire)
        {
			// registre always holds the most recently opened key, and the finally block closes it.
			RegistryKey registre = null;
			try
			{
				// Récupération du numéro de série stocké dans la base de
				// registre ou "" si celui-ci n'est pas présent.
				Numero = "";
				try
				{
					// If any level is missing, OpenSubKey returns null and the next call throws.
					// The empty catch then leaves Numero as "".
					registre = Registry.LocalMachine
						.OpenSubKey("Software", false)
						.OpenSubKey(Application.CompanyName, false)
						.OpenSubKey(Application.ProductName, false);
					Numero = (string)registre.GetValue("Numéro de série", "");
				}
				catch {}

				// Si on n'a pas de numéro de série dans la base de registre
				// ou si celui-ci n'est pas valide, on le demande à
				// l'utilisateur.
				if (Numero == "" ||
					!NumeroSerie.DecrypterNumeroSerie(Numero, codeCompagnon))
				{
					// Cancelling returns false and writes nothing to the registry.
					IUNumeroSerie ius = new IUNumeroSerie(codeCompagnon);
					if (proprietaire == null)
					{
						if (ius.ShowDialog() == DialogResult.Cancel)
						{
							return false;
						}
					}
					else
					{
						if (ius.ShowDialog(proprietaire) == DialogResult.Cancel)
						{
							return false;
						}
					}

					// The read-only handle is closed before registre is reused for a writable one.
					if (registre != null) { registre.Close(); }
					// OpenSubKey returns null when the company key does not exist yet, which the
					// next test handles.
					registre = Registry.LocalMachine
						.OpenSubKey("Software", true)
						.OpenSubKey(Application.CompanyName, true);

					// Si la clé de la société n'est pas encore créée,
					// on la crée.
					if (registre == null)
					{
						registre = Registry.LocalMachine
							.OpenSubKey("Software", true).CreateSubKey(
							Application.CompanyName);
					}
					registre = registre.OpenSubKey(Application.ProductName, true);

					// Si le nom du compagnon n'est pas encore créé dans la
					// sous-clé de la société, on la crée.
					if (registre == null)
					{
						registre = Registry.LocalMachine
							.OpenSubKey("Software", true)
							.OpenSubKey(Application.CompanyName, true)
							.CreateSubKey(Application.ProductName,
							RegistryKeyPermissionCheck.Default);
					}
					// Writing under HKEY_LOCAL_MACHINE needs write access; any failure here goes
					// to the catch and returns false.
					registre.SetValue("Numéro de série", ius.NumeroSerieSaisi);
					ius.Close();
				}
				// Reached both when the stored number is valid and after the user has entered a
				// new one.
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// On ferme l'accès au registre.
				if (registre != null)
				{
					registre.Close();
				}
			}
        }

		/// <summary>
		/// Lit le numéro de série stocké dans la Registry Keys à l'emplacement
		/// suivant : HKEY_LOCAL_MACHINE\SOFTWARE\&lt;nom de la société&gt;\&lt;nom de
		/// produit&gt;
		/// </summary>
		/// <returns>True si la lecture du numéro de série c'est bien déroulé,
		/// sinon false.</returns>
		public static bool LireNumeroSerie() 
		{
			RegistryKey registre = null;
			try
			{
				// Récupération du numéro de série stocké dans la base de
				// registre ou "" si celui-ci n'est pas présent.
				NumeroSerie.Numero = "";
				// CreateSubKey opens an existing key or creates it. On a first run this gives an
				// empty key, Numero is "" and the method still returns true.
				registre = Registry.LocalMachine
					.OpenSubKey("Software", true)
					.CreateSubKey(Application.CompanyName)
					.CreateSubKey(Application.ProductName);
				NumeroSerie.Numero = (string)registre.GetValue("Numéro de série", "");
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// On ferme l'accès au registre.
				if (registre != null)
				{
					registre.Close();
				}
			}
		}

		/// <summary>
		/// Enregistre le numéro de série dans la Registry Keys aux emplacement
		/// suivant : HKEY_LOCAL_MACHINE\SOFTWARE\&lt;nom de la société&gt;\&lt;nom de
		/// produit&gt;
		/// </summary>
		/// <param name="numero">Numéro de série à enregistrer dans la
		/// Registry Keys.</param>
		/// <returns>True si l'enregistrement c'est bien déroulé, sinon
		/// false.</returns>
		public static bool EnregistrerNumeroSerie(string numero) 
		{
			RegistryKey registre = null;
			try
			{
				// Enregistrement du numéro de série dans la base de
				// registre.
				registre = Registry.LocalMachine
					.OpenSubKey("Software", true)
					.CreateSubKey(Application.CompanyName)
					.CreateSubKey(Application.ProductName);
				// The value name must match the one read in VerifierNumeroSerie and
				// LireNumeroSerie.
				registre.SetValue("Numéro de série", numero);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// On ferme l'accès au registre.
				if (registre != null)
				{
					registre.Close();
				}
			}
		}

		/// <summary>
		/// Décrypte un numéro de série CALRITRA et met à jour les champs
		/// statiques TypeLicence et CodeClient en fonction du contenu du
		/// numéro de série. Si le numéro de série est invalide, TypeLicence est
		/// égal à Evaluation et CodeClient est égal à 0.
		/// </summary>
		/// <param name="numeroSerie">Numéro de série à décrypter.</param>
		/// <param name="codeCompagnon">Code du compagnon figurant dans son
		/// numéro de série.</param>
		/// <returns>True si le numéro de série est un numéro de série
		/// légitime, sinon false.</returns>
		public static bool DecrypterNumeroSerie(string numeroSerie, char codeCompagnon)
		{
			// Décryptage du numéro de série avec le fournisseur de services
			// cryptographqiues.
			RC2CryptoServiceProvider cryptographie = null;
			ICryptoTransform decryptage = null;
			MemoryStream flux = null;
			CryptoStream fluxDecrypteur = null;
			// Reset before decoding so that a failure before the switch leaves Evaluation and 0.
			TypeLicence = NSTypeLicence.Evaluation;
			CodeClient = 0;
			try
			{
				// Création du fournisseur de services cryptographiques.
				cryptographie = new RC2CryptoServiceProvider();

				// Création d'un décryptograhte à partir du fournisseur de
				// services cryptographiques.
				decryptage = cryptographie.CreateDecryptor(cle,
					vecteurInitialisation);

				// Transformation du numéro de série hexadécimal en octet.
				byte[] numSerie = new byte[numeroSerie.Length / 2];
				// An odd length makes the last Substring throw, and non-hex characters make
				// byte.Parse throw. Both end in the catch and return false.
				for (int i = 0; i < numeroSerie.Length; i += 2)
				{
					numSerie[i / 2] = byte.Parse(numeroSerie.Substring(i, 2),
						System.Globalization.NumberStyles.HexNumber);
				}
				flux = new MemoryStream(numSerie);
				fluxDecrypteur = new CryptoStream(flux, decryptage,
					CryptoStreamMode.Read);

				// Décryptage du flux d'octets avec le décrypteur.
				byte[] donnees = new byte[numSerie.Length];
				// The decrypted text is shorter than the buffer, so the trailing bytes stay zero.
				// Only indices 0 to 5 are read afterwards. A wrong key or bad padding throws here
				// and the method returns false.
				fluxDecrypteur.Read(donnees, 0, numSerie.Length);

				// Transformation du tableau d'octets décrypté en un numéro de
				// série en caractères.
				ASCIIEncoding ascii = new ASCIIEncoding();
				numeroSerie = ascii.GetString(donnees);

				// Test de la compatibilité du complément du numéro de série
				// avec le compagnon.
				if (numeroSerie.ToCharArray()[1] != codeCompagnon)
				{
					// Le numéro de série ne contient pas le complément du
					// compagnon, il est donc incorrect.
					return false;
				}

				// Extraction du type de numéro de série et mise à jour du
				// type de licence.
				switch (numeroSerie.Substring(0, 1))
				{
					// These values are the digit written by (int)typeLicence in
					// GenererNumeroSerie.
					case "0":
						TypeLicence = NSTypeLicence.Evaluation;
						break;
					case "1":
						TypeLicence = NSTypeLicence.VenteInterdite;
						break;
					case "2":
						TypeLicence = NSTypeLicence.UtilisateurFinal;
						break;
					default:
						return false;
				}

				// Extraction du code du client et mise à jour du code client.
				CodeClient = ushort.Parse(numeroSerie.Substring(2, 4),
					System.Globalization.NumberStyles.HexNumber);

				// Le numéro de série est correct.
				return true;
			}
			catch (Exception)
			{
				// Any parsing or decryption error means an invalid number.
				return false;
			}
			finally
			{
				// On détruit les valeurs temporaires du décryptage du
				// numéro de série.
				if (cryptographie != null)
				{
					// Clear releases the key material held by the provider.
					cryptographie.Clear();
				}
				if (decryptage != null)
				{
					decryptage.Dispose();
				}
				// Failures while closing are ignored so they do not replace the result or an
				// exception from the try block.
				try
				{
					if (fluxDecrypteur != null)
					{
						fluxDecrypteur.Close();
					}
					if (flux != null)
					{
						flux.Close();
					}
				}
				catch
				{
				}
			}
		}

        #region Constantes

        /// <summary>
        /// Clé de cryptage des numéros de série.
        /// </summary>
        private static byte[] cle = new byte[16];

        /// <summary>
        /// Vecteur d'initialisation des numéros de série.
        /// </summary>
        private static byte[] vecteurInitialisation = new byte[8];

		#endregion

		#region Champs statiques

		/// <summary>
		/// Type du numéro de série utilisé
		/// </summary>
		public static NSTypeLicence TypeLicence = NSTypeLicence.Evaluation;

		/// <summary>
		/// Numéro du client contenu dans le numéro de série utilisé
		/// </summary>
		public static ushort CodeClient = 0;

		/// <summary>
		/// Numéro de série utilisé
		/// </summary>
		public static string Numero = "";

		#endregion
    }
}
