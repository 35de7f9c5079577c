/*
 * The test encrypts one node of an XML document declared as ISO-8859-1 and holding accented text,
 * then checks the node's new shape: a single text node of base64 in 80-character lines between
 * CRLF breaks. It also checks that the decoded bytes fill whole 16-byte blocks and that a sibling
 * node is unchanged. It then reloads the document from its OuterXml and expects decryption to give
 * back the exact original inner XML.
 */
using System;
using System.Linq;
using System.Xml;
using CALRITRA.Compagnons.Partagees;
using Xunit;

namespace CALRITRA.Compagnons.Partagees.Tests
{
	public class DocumentXmlTests
	{
		[Fact]
		public void UnNoeudCrypteEnLignesDe80SeDecrypteDansLEncodageDeclare()
		{
			// Accented characters make the round trip fail unless the text is decoded in the
			// encoding that the document declares.
			const string contenu = "<client nom=\"Hélène Février\"><licence type=\"complète\">"
				+ "Numéro réservé à l'usage de l'établissement</licence><poste>Réception</poste></client>";
			XmlDocument document = new XmlDocument();
			document.LoadXml("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><config><secret>" + contenu
				+ "</secret><public>clair</public></config>");

			DocumentXml.CrypterNoeud(document, "secret");

			XmlNode noeud = document.GetElementsByTagName("secret")[0];
			Assert.Equal(XmlNodeType.Text, noeud.FirstChild.NodeType);
			// Splitting on CRLF leaves empty first and last entries when the base64 both starts
			// and ends with a line break.
			string[] lignes = noeud.InnerText.Split(new[] { "\r\n" }, StringSplitOptions.None);
			Assert.Equal("", lignes.First());
			Assert.Equal("", lignes.Last());
			string[] donnees = lignes.Skip(1).Take(lignes.Length - 2).ToArray();
			Assert.True(donnees.Length > 1);
			Assert.All(donnees.Take(donnees.Length - 1), ligne => Assert.Equal(80, ligne.Length));
			Assert.InRange(donnees.Last().Length, 1, 80);
			// Convert.FromBase64String skips the line breaks, so the whole text decodes, and its
			// length must be a multiple of 16 bytes.
			Assert.Equal(0, Convert.FromBase64String(noeud.InnerText).Length % 16);
			Assert.Equal("clair", document.GetElementsByTagName("public")[0].InnerText);

			XmlDocument relu = new XmlDocument();
			// Reloading from OuterXml checks that the encrypted text survives being written out
			// and parsed again.
			relu.LoadXml(document.OuterXml);
			DocumentXml.DecrypterNoeud(relu, "secret");

			Assert.Equal(contenu, relu.GetElementsByTagName("secret")[0].InnerXml);
		}
	}
}
