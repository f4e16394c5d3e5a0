/*
 * Yes or no indicator whose underlying values are O = 0 and N = 1.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum IndicateurAlsaceMoselle
	{
		O, // Oui
		N  // Non
	}
}
