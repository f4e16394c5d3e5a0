/*
 * Holds four indexed output values: the CrlFse string and three byte arrays, DreVal, Hmac and
 * HashASigner.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatOut;

internal class Dre
{
    [DataMapping(0)]
    public string CrlFse { get; set; }
    
    [DataMapping(1)]
    public byte[] DreVal { get; set; }
    
    [DataMapping(2)]
    public byte[] Hmac { get; set; }
    
    [DataMapping(3)]
    public byte[] HashASigner { get; set; }
}
