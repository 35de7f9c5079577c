namespace CALRITRA.Compagnons.Partagees
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Text;
	using System.Security.Cryptography;

	/// <summary>
	/// Classe statique permettant de crypter et de décrypter un noeud d'un
	/// document XML.
	/// </summary>
	public class DocumentXml
	{
		/// <summary>
		/// Crypte un noeud d'un document XML. Le noeud à crypter est de la
		/// forme :
		/// &lt;![CDATA[
		/// 	donnee à crypter (il peut avoir des sous-noeuds)
		/// ]]&gt;
		/// Le noeud crypté est de la forme :
		/// &lt;![CDATA[
		/// 	donnée cryptée
		/// ]]&gt;
		/// Les données cryptées sont les mêmes que les données à crypter, mais
		/// d'abord représentées en octets cryptés, puis en base 64, découpées
		/// en lignes d'au plus 80 caractères séparées par des retours chariot
		/// afin d'obtenir une représentation textuelle plus lisible. Le cryptage
		/// des données se fait au moyen d'un fournisseur de service
		/// cryptographique Rijndael.
		/// </summary>
		/// <param name="document">Document Xml dont un noeud doit être
		/// encodé.</param>
		/// <param name="nomNoeud">Nom du noeud.</param>
		/// <exception cref="XmlException">Le noeud n'a pas pu être crypté.
		/// </exception>
		public static void CrypterNoeud(XmlDocument document, string nomNoeud)
		{
			// Cryptage du document xml avec le fournisseur de services
			// cryptographiques.
			RijndaelManaged cryptographie = null;
			// Each holder stays null until its step succeeds, so the finally block releases only
			// what was actually created.
			ICryptoTransform cryptage = null;
			MemoryStream flux = null;
			CryptoStream fluxCrypteur = null;
			try
			{
				// Récupération du noeud à crypter.
				XmlNode noeud = document.GetElementsByTagName(nomNoeud)[0];

				// Récupération du mode d'encodage dans l'entête Xml
				// du fichier spécifié sous la forme :
				//		<?xml version="1.0" encoding="ISO-8859-1"?>
				Encoding encodageEntete = Encoding.GetEncoding(
					((XmlDeclaration)document.FirstChild).Encoding);

				// Transformation des données du noeud en octets
				// selon l'encodage du document.
				byte[] donnees = encodageEntete.GetBytes(noeud.InnerXml);

				// Création du fournisseur de services cryptographiques.
				cryptographie = new RijndaelManaged();

				// Création d'un cryptograhte à partir du fournisseur
				// de services cryptographiques.
				cryptage = cryptographie.CreateEncryptor(cle,
					vecteurInitialisation);

				flux = new MemoryStream();
				// The CryptoStream writes the ciphertext into flux, which is read again after the
				// final block is flushed.
				fluxCrypteur = new CryptoStream(flux, cryptage,
					CryptoStreamMode.Write);

				// Cryptage du document Xml (flux d'octets) avec le cryptographe.
				fluxCrypteur.Write(donnees, 0, donnees.Length);
				// FlushFinalBlock pads and emits the last block; without it the tail is missing
				// and decryption fails. With the default padding, 20 input bytes become 32 cipher
				// bytes.
				fluxCrypteur.FlushFinalBlock();

				// Checked before RemoveAll so an oversized result leaves the node untouched. The
				// limit is on cipher bytes: 65535 bytes become 87380 Base64 characters.
				if (flux.Length > 65535)
				{
					throw new Exception("Les données cryptées dépassent " +
						"la taille limite de 65535 octets.");
				}

				// On supprime les sous-noeuds.
				noeud.RemoveAll();

				// Injection des octets cryptés en base 64, chaque ligne contient
				// au maximum 80 caractères. Ceci est fait pour la lisibilité dans le
				// fichier xml.
				noeud.InnerText = "\r\n";
				// Base64 turns every 3 bytes into 4 characters, so 32 cipher bytes give 44
				// characters.
				string donneesCryptees = Convert.ToBase64String(flux.ToArray());
				// The text starts with CRLF and each chunk ends with one. DecrypterNoeud strips
				// every CRLF before decoding, so the line length can change freely.
				for (int i = 0; i < donneesCryptees.Length; i += 80)
				{
					// The last chunk is shortened so Substring stays in range: 100 characters give
					// 80, then 20.
					int longueur = (i + 80 <= donneesCryptees.Length ? 80 :
						donneesCryptees.Length - i);
					noeud.InnerText += donneesCryptees.Substring(i, longueur) + "\r\n";
				}
			}
			finally
			{
				// On détruit les valeurs temporaires du cryptage du document.
				if (cryptographie != null)
				{
					// Clear releases the key material held by the provider.
					cryptographie.Clear();
				}
				if (cryptage != null)
				{
					cryptage.Dispose();
				}
				// Failures while closing are ignored so they do not replace an exception raised in
				// the try block.
				try
				{
					if (flux != null)
					{
						flux.Close();
					}
					if (fluxCrypteur != null)
					{
						fluxCrypteur.Close();
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Décrypte un noeud d'un document Xml. Le résultat est de la forme :
		/// &lt;![CDATA[
		/// 	donnee décryptée (il peut y avoir des sous-noeuds)
		/// ]]&gt;
		/// Les données décryptées sont les données du noeud mise à jour. Le
		/// décryptage des données se fait au moyen du fournisseur de services
		/// cryptographiques Rijndael.
		/// </summary>
		/// <param name="document">Document Xml dont un noeud doit être
		/// décrypté.</param>
		/// <param name="nomNoeud">Nom du noeud.</param>
		/// <exception cref="XmlException">Le noeud n'a pas pu être décrypté.
		/// </exception>
		public static void DecrypterNoeud(XmlDocument document, string nomNoeud)
		{
			// Décryptage du noeud avec le fournisseur de services
			// cryptographqiues.
			RijndaelManaged cryptographie = null;
			// Each holder stays null until created, so the finally block releases only what
			// exists.
			ICryptoTransform decryptage = null;
			MemoryStream flux = null;
			CryptoStream fluxDecrypteur = null;
			try
			{
				//Récupération du noeud à décrypter.
				XmlNode noeud = document.GetElementsByTagName(nomNoeud)[0];

				// Transformation des données du noeud en base 64 en
				// octets
				flux = new MemoryStream(Convert.FromBase64String(noeud.InnerText.
					Replace("\r\n", "")));

				// Création du fournisseur de services cryptographiques.
				cryptographie = new RijndaelManaged();

				// Création d'un décryptograhte à partir du fournisseur
				// de services cryptographiques.
				decryptage = cryptographie.CreateDecryptor(cle,
					vecteurInitialisation);

				// In Read mode, bytes are decrypted as they are pulled out of flux.
				fluxDecrypteur = new CryptoStream(flux, decryptage,
					CryptoStreamMode.Read);

				// Décryptage du flux d'octets avec le décrypteur.
				byte[] donnees = new byte[flux.Length];
				// The plaintext is never longer than the ciphertext, so a buffer of flux.Length
				// bytes is enough. Only the first longueur bytes are decoded below.
				int longueur = fluxDecrypteur.Read(donnees, 0, (int)flux.Length);

				// Suppression des sous-noeuds.
				noeud.RemoveAll();

				// Transformation du tableau d'octets décrypté en un
				// document Xml selon l'encodage du document initial.
				noeud.InnerXml = Encoding.GetEncoding(
					((XmlDeclaration)document.FirstChild).Encoding).
					GetString(donnees, 0, longueur);
			}
			finally
			{
				// On détruit les valeurs temporaires du décryptage du
				// document.
				if (cryptographie != null)
				{
					cryptographie.Clear();
				}
				if (decryptage != null)
				{
					decryptage.Dispose();
				}
				// Failures while closing are ignored so they do not replace an exception raised in
				// the try block.
				try
				{
					if (flux != null)
					{
						flux.Close();
					}
					if (fluxDecrypteur != null)
					{
						fluxDecrypteur.Close();
					}
				}
				catch
				{
				}
			}
		}

		#region Constantes

		/// <summary>
		/// Clé de cryptage des noeuds.
		/// </summary>
		private static byte[] cle = new byte[32];

		/// <summary>
		/// Vecteur d'initialisation des noeuds.
		/// </summary>
		private static byte[] vecteurInitialisation = new byte[16];

		#endregion
	}
}
