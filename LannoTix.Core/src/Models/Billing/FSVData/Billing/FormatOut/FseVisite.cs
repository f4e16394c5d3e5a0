/*
 * An output record pairing the ComplementFsePdt string with the FseB2Pdt byte array.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatOut;

internal class FseVisite
{
    [DataMapping(0)]
    public string ComplementFsePdt { get; set; }

    [DataMapping(1)]
    public byte[] FseB2Pdt { get; set; }
}
