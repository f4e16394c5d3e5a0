namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// None is used in tests when no card is present.
	/// </summary>
	enum FamillePS
	{ 	/// <summary>
		///     Pas de famille (Test en absence de carte)
		/// </summary>
		None,

		AM,

		FR,

		LB,

		PH,

		PR
	}
}
