/*
 * Holds the AMO reimbursement base for one prestation as DataMapping fields 0 and 1.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class BaseRemboursementAmo
{
    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    [DataMapping(1)]
    public int BaseDeDemboursementConventionnéeAMO { get; set; }
}
