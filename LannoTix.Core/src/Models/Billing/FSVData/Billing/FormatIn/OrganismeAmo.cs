/*
 * Copies the insured person's mandatory insurer from the Vitale card data into four mapped fields:
 * regime code, managing fund, managing centre and management code. The parameterless constructor
 * leaves them unset, so a caller can fill them one by one.
 */
using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Vitale;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1310 : organisme d'assurance maladie obligatoire de l'assuré, lu sur sa carte Vitale.
    /// </summary>
    internal class OrganismeAmo
    {
        public OrganismeAmo()
        {
        }

        public OrganismeAmo(VitaleDonneesAssure donneesAssure)
        {
            CodeRegime = donneesAssure.CodeRegime;
            CaisseGestionnaire = donneesAssure.CaisseGestionnaire;
            CentreGestionnaire = donneesAssure.CentreGestionnaire;
            CodeGestion = donneesAssure.CodeGestion;
        }

        /// <summary>
        /// Lengths are declared per field (2, 3 and 4 here); the management code at index 3
        /// declares none.
        /// </summary>
        [DataMapping(0, Length = 2)]
        public CodeRegime CodeRegime { get; set; }

        [DataMapping(1, Length = 3)]
        public short CaisseGestionnaire { get; set; }

        [DataMapping(2, Length = 4)]
        public short CentreGestionnaire { get; set; }

        [DataMapping(3)]
        public string CodeGestion { get; set; }
    }
}
