/*
 * Convention codes 0 to 3, plus 9 for Test.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum CodeConventionnel
	{
		NonConventionné = 0,
		Conventionné = 1,
		ConventionnéAvecDépassement = 2,
		ConventionnéAvecHonorairesLibres = 3,
		Test = 9
	}
}
