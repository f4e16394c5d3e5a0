/*
 * Holds two indexed output values: the ComplementDrePdt string and the FseB2Pdt bytes.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatOut;

internal class DreVisite
{
    [DataMapping(0)]
    public string ComplementDrePdt { get; set; }
    
    [DataMapping(1)]
    public byte[] FseB2Pdt { get; set; }
}
