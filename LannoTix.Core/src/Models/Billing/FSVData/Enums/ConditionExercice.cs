namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// Values carry no explicit numbers.
	/// </summary>
	enum ConditionExercice
	{
		/// <summary>
		///     Libre
		/// </summary>
		L,

		/// <summary>
		///     Salarié
		/// </summary>
		S,

		B
	}
}
