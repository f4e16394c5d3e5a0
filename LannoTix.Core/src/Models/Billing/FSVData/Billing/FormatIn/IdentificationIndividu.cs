/*
 * Copies the NIR and its key from a Vitale beneficiary's identity into two DataMapping fields. The
 * copying constructor needs both beneficiary and beneficiary.Identite to be non-null; the empty
 * constructor leaves both strings null.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Vitale;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class IdentificationIndividu
    {
        public IdentificationIndividu()
        {
        }

        public IdentificationIndividu(VitaleBeneficiaire beneficiaire)
        {
            var identite = beneficiaire.Identite;

            Nir = identite.Nir;
            CleNir = identite.CleNir;
        }

        [DataMapping(0)]
        public string Nir { get; set; }
        [DataMapping(1)]
        public string CleNir { get; set; }
    }
}
