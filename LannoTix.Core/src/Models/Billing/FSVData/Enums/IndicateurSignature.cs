namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// Only value 2 is defined.
	/// </summary>
	enum IndicateurSignature
	{
		/// <summary>
		/// La facture a été signée par le remplaçant, sous son RPPS ou ADELI et sous l’identité civile de sor remplaçant
		/// </summary>
		SignéeParleRemplacant = 2
	}
}
