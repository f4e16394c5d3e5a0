namespace LannoTix.Core.Models.Api
{
	/// <summary>
	/// The prescription version tells how services are stored in the text.
	/// </summary>
	public enum PrescriptionVersion
	{
		V0,  // Prestations gérées dans un texte libre
		V1,  // Prestations en nomenclature standard
	}
}
