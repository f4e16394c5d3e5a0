/*
 * Holds three repeated AT entries as flat fields bound by DataMapping index: indices 0-2, 3-5 and
 * 6-8 each give an organisme, a code and an identifier, the first set unsuffixed and the next two
 * suffixed 1 and 2.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleDonneesAT
{
	[DataMapping(0)]
	public string OrganismeGestionnaire { get; set; }

	[DataMapping(1)]
	public string CodeAT { get; set; }

	[DataMapping(2)]
	public string IdentifiantAT { get; set; }

	[DataMapping(3)]
	public string OrganismeGestionnaire1 { get; set; }

	[DataMapping(4)]
	public string CodeAT1 { get; set; }

	[DataMapping(5)]
	public string IdentifiantAT1 { get; set; }

	[DataMapping(6)]
	public string OrganismeGestionnaire2 { get; set; }

	[DataMapping(7)]
	public string CodeAT2 { get; set; }

	[DataMapping(8)]
	public string IdentifiantAT2 { get; set; }
}
