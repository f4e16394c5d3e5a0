/*
 * Builds the structure identification block from a SituationPS. The structure type and identifier
 * are copied directly. When the situation has no company name, the name falls back to the holder's
 * own last name.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class IdentificationStructure
    {
        public IdentificationStructure()
        {
        }

        public IdentificationStructure(InfoPS infoPS, SituationPS situationPS)
        {
            TypeStructure = situationPS.TypeStructure;
            IdentificationStructurePs = situationPS.IdentificationStructure;
            // A null or empty RaisonSocialeStructure selects infoPS.TitulairePS.NomPS instead.
            // Whitespace-only text is not caught by this check and is kept as the name.
            NomStructure = !string.IsNullOrEmpty(situationPS.RaisonSocialeStructure) ? situationPS.RaisonSocialeStructure : infoPS.TitulairePS.NomPS;
        }
     

        [DataMapping(0)]
        public TypeIdentificationStructure TypeStructure { get; set; }

        [DataMapping(1)]
        public string IdentificationStructurePs { get; set; }

        [DataMapping(2)]
        public string NomStructure { get; set; }
    }
}
