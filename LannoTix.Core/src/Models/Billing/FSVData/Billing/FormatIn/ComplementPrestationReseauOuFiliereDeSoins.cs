/*
 * Ties a care-network or pathway identification string to a prestation number, as DataMapping
 * fields 0 and 1.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class ComplementPrestationReseauOuFiliereDeSoins
{
    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    [DataMapping(1)]
    public string IdentificationReseauOuFiliereDeSoins { get; set; }
}
