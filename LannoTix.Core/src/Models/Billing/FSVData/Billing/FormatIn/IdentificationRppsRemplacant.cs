/*
 * Copies the national identifier and its key from infoPS.TitulairePS without changing them.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Physicians;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class IdentificationRppsRemplacant
    {
        public IdentificationRppsRemplacant()
        {
        }


        public IdentificationRppsRemplacant(InfoPS infoPS)
        {
            var identite = infoPS.TitulairePS;

            RPPS = identite.NumeroIdentificationNational;
            CleRPPS = identite.CleNumeroIdentificationNational;
        }

        /// <summary>
        /// Indexes 12 and 13 match the RPPS and CleRPPS positions in IdentificationPS. Here,
        /// however, the value is never cut to 10 characters.
        /// </summary>
        [DataMapping(12)]
        public string RPPS { get; set; }

        [DataMapping(13)]
        public byte CleRPPS { get; set; }
    }
}
