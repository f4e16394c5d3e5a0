/*
 * Wraps a single indexed string, DonneesRuf.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleDonneesRufComplementaires
{
    [DataMapping(0)]
    public string DonneesRuf { get; set; }
}
