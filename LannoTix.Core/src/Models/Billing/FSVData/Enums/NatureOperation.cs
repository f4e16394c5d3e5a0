namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
    /// <summary>
    /// Only code 1 is defined; any other code is to be refused.
    /// </summary>
    enum NatureOperation
	{
		/// <summary>
		/// Normale
		///	Tout autre code que ceux listés ci-dessus devra être refusé par l’UEG
		/// </summary>
		Normale = 1
	}
}
