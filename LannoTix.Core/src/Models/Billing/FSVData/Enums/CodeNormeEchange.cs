namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// None comes first so a code that is missing or not documented falls back to it.
	/// </summary>
	enum CodeNormeEchange
	{
		/// <summary>
		///     Valeur de travail pour des codes non documentés.
		/// </summary>
		None,

		CS,
		ER,
		FR,
		IF,
		LB,
		MK,
		OO,
		OY,
		PE,
		PH
	}
}
