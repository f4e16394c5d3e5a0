/*
 * An output record of four DataMapping fields: the CrlFse string and three byte arrays, FseB2,
 * Hmac and HashASigner.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatOut
{
    internal class Fse
    {
        [DataMapping(0)]
        public string CrlFse { get; set; }

        [DataMapping(1)]
        public byte[] FseB2 { get; set; }

        [DataMapping(2)]
        public byte[] Hmac { get; set; }

        [DataMapping(3)]
        public byte[] HashASigner { get; set; }
    }
}
