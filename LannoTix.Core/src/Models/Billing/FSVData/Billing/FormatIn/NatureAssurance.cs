/*
 * Holds the insurance type, set by the second constructor, and the Alsace-Moselle indicator, which
 * only a setter fills.
 */
using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1511 : nature d'assurance de la facture et régime Alsace-Moselle.
    /// </summary>
    internal class NatureAssurance
    {
        public NatureAssurance()
        {
        }

        public NatureAssurance(NatureAssuranceType natureAssurance)
        {
            NatureAssuranceType = natureAssurance;
        }

        [DataMapping(0)]
        public NatureAssuranceType NatureAssuranceType { get; set; }

        /// <summary>
        /// Unlike the type at index 0, this indicator is mapped with IsEnumByName.
        /// </summary>
        [DataMapping(1, IsEnumByName = true)]
        public IndicateurAlsaceMoselle IndicateurRegimeAlsaceMoselle { get; set; }
    }
}
