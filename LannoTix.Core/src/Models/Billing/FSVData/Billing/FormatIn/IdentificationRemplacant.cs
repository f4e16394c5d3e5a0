/*
 * Builds the replacement practitioner's block. The billing identification and key come from the
 * given SituationPS, and the last and first names come from infoPS.TitulairePS.
 * IndicateurSignature is fixed to SignéeParleRemplacant, whereas the empty constructor leaves it
 * at its enum default.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class IdentificationRemplacant
    {
        public IdentificationRemplacant()
        {
        }

        /// <summary>
        /// Unlike IdentificationPS, this constructor sets no RPPS and no practice codes;
        /// IdentificationRppsRemplacant carries the RPPS separately.
        /// </summary>
        public IdentificationRemplacant(InfoPS infoPS, SituationPS situationPS)
        {
            var titulaire = infoPS.TitulairePS;

            NumeroIdentificationFacturationPS = situationPS.IdentificationFacturation;
            CleFacturationPS = situationPS.CleFacturation;
            NomPS = titulaire.NomPS;
            PrenomPS = titulaire.PrenomPS;
            IndicateurSignature = IndicateurSignature.SignéeParleRemplacant;
        }

        [DataMapping(0)]
        public string NumeroIdentificationFacturationPS { get; set; }

          
        [DataMapping(1)]
        public byte CleFacturationPS { get; set; }

          
        [DataMapping(2)]
        public string NomPS { get; set; }

          
        [DataMapping(3)]
        public string PrenomPS { get; set; }

          
        [DataMapping(4)]
        public IndicateurSignature IndicateurSignature { get; set; }
    }
}
