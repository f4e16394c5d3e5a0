using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// AMO supporting document: its nature, validity date and origin.
    /// </summary>
    internal class IdentificationPieceJustificativeAmo
    {
        /// <summary>
        /// Nature de la pièce justificative AMO
        /// </summary>
        [DataMapping(0)]
        public NaturePieceJustificative NaturePieceJusticiative { get; set; }

        /// <summary>
        /// Date de Validité de la pièce justificative AMO
        /// </summary>
        [DataMapping(1)]
        public string DateValidite { get; set; }

        /// <summary>
        /// Origine de la pièce justificative AMO
        /// </summary>
        [DataMapping(2)]
        public string OriginePieceJustificativeAmo { get; set; }
    }
}
