/*
 * Mileage allowance zone, explicitly valued 0 for none, 1 for plain and 2 for mountain.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum CodeZoneIK
	{
		PasDIndemnitéKilométrique = 0,
		IndemnitésKilométriquesPlaine = 1,
		IndemnitésKilométriquesMontagne = 2
	}
}
