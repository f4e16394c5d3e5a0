/*
 * Card category, with Unknown as the default zero value, then T and R.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum CategorieCarte
	{
		Unknown,
		T,
		R
	}
}
