/*
 * Links a single-character justification code to a prestation number, as DataMapping fields 0 and
 * 1.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class ComplementPrestationExonerationTicketModerateur
{
    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    [DataMapping(1)]
    public char CodeJustification { get; set; }
}
