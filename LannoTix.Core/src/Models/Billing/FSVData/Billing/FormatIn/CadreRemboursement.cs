/*
 * A record with two DataMapping-indexed fields: the CadreRemboursementEnum value at index 0 and
 * the DecisionAvanceDeFrais string at index 1.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class CadreRemboursement
{
    [DataMapping(0)]
    public CadreRemboursementEnum CadreRemboursementEnum { get; set; }

    [DataMapping(1)]
    public string DecisionAvanceDeFrais { get; set; }
}
