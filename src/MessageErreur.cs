namespace CALRITRA.Compagnons.Partagees
{
	using System;

	/// <summary>
	/// Cette classe gère l'affichage des messages d'erreurs en format standard.
	/// </summary>
	public static class MessageErreur
	{
		/// <summary>
		/// Affiche un message d'erreur sous forme d'une fenêtre de dialogue
		/// standard.
		/// </summary>
		/// <param name="exception">Exception d&eacute;clench&eacute;e.</param>
		public static void Afficher(Exception exception)
		{
			// A form shown with ShowDialog is not disposed when closed, so the using block
			// disposes it.
			using (BDException fenetre = new BDException(exception))
			{
				fenetre.ShowDialog();
			}
		}
	}
}
