/*
 * Only two disciplines are named, with explicit codes 35 and 753.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum DisciplinePrestations
	{		
		Scanner = 35,
		IRM = 753
	}
}
