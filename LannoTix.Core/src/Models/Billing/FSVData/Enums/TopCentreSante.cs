/*
 * None is 0, so a default-initialized value reads as None rather than O.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum TopCentreSante
	{
		None = 0,
		O =1,
		N = 2
	}
}
