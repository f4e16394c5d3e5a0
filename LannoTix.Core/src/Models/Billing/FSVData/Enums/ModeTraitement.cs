namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
    /// <summary>
    /// Only code 19 is defined.
    /// </summary>
    enum ModeTraitement
	{
		/// <summary>
		/// Acte d’imagerie médical
		/// </summary>
		ActeImagerieMedicale = 19
	}
}
