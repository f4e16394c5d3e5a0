namespace LannoTix.Core.Models.Api
{
	/// <summary>
	/// Pour la synchronisation entre kinés
	/// Les kinés d'un même cabinet peuvent 
	/// - demander à voir le patient du collègue
	/// - peuvent planifier un RDV pour le patient du collègue si le collègue le veut bien
	/// </summary>
	public enum OfficeType
	{
		/// <summary>
		/// Pas de relation externe
		/// </summary>
		Classic,

		/// <summary>
		/// Peut donner accès à ses patients à ses collègues (pas de RDV ds agenda)
		/// </summary>
		Primary,

		/// <summary>
		/// Peut modifier une fiche patient d'un collègue et planifier un RDV dans l'agenda du collègue
		/// </summary>
		Secondary
	}
}
