namespace CALRITRA.Compagnons.Partagees
{
	/// <summary>
	/// Type de licence contenu dans un numéro de série.
	/// </summary>
	public enum NSTypeLicence
	{
		/// <summary>
		/// Version d'évaluation.
		/// </summary>
		Evaluation = 0,

		/// <summary>
		/// Version de démonstration interdite à la revente.
		/// </summary>
		VenteInterdite = 1,

		/// <summary>
		/// Version complète de l'utilisateur final.
		/// </summary>
		UtilisateurFinal = 2
	}
}
