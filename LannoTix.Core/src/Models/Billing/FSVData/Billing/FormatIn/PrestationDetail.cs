using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1610 : une prestation détaillée. Les montants sont en centimes d'euros, le
    /// coefficient en centièmes (752 pour 7,52) et le taux en pourcentage.
    /// </summary>
    internal class PrestationDetail
    {
        [DataMapping(0)]
        public int NumeroPrestation { get; set; }

        [DataMapping(1, DateTimeFormat = "AAAAMMJJ0000")]
        public string DateExecution { get; set; }

        [DataMapping(2)]
        public LieuExecution LieuExecution { get; set; }

        [DataMapping(3)]
        public string CodePrestation { get; set; }

        /// <summary>
        /// Pas de complément : champ vide.
        /// </summary>
        public CodeComplementPrestation? CodeComplementPrestation { get; set; }

        /// <summary>
        /// Le complément écrit par sa lettre (F, N ou U).
        /// </summary>
        [DataMapping(4)]
        public string CodeComplement => CodeComplementPrestation?.ToString();

        [DataMapping(5)]
        public int MontantHonoraires { get; set; }

        [DataMapping(6)]
        public int Coefficient { get; set; }

        [DataMapping(7)]
        public int Quantite { get; set; }

        [DataMapping(8)]
        public int Denombrement { get; set; }

        [DataMapping(9)]
        public int PrixUnitaire { get; set; }

        [DataMapping(10)]
        public int BaseRemboursement { get; set; }

        [DataMapping(11)]
        public int TauxApplicablePrestation { get; set; }

        [DataMapping(12)]
        public int MontantRemboursableAmo { get; set; }
    }
}
