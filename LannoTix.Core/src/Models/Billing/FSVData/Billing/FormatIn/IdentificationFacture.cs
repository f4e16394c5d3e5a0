/*
 * Identifies an invoice by number, operation nature and elaboration date, and can also hold the
 * number and date of a rectified invoice. The constructor presets NatureOperation to Normale, so a
 * caller that never sets it sends Normale.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class IdentificationFacture
    {
        public IdentificationFacture()
        {
            NatureOperation = NatureOperation.Normale;
        }

        [DataMapping(0)]
        public string NumeroFacture { get; set; }

        [DataMapping(1)]
        public NatureOperation NatureOperation { get; set; }

        /// <summary>
        /// Dates are held as strings. The DateTimeFormat pattern is handed to the mapper, and
        /// nothing in this class checks the string against it.
        /// </summary>
        [DataMapping(2, DateTimeFormat = "AAAAMMJJ0000")]
        public string DateElaborationFacture { get; set; }

        [DataMapping(3, DataType = DataType.Binary)]
        public byte NonUtilise { get; set; }

        [DataMapping(4)]
        public string NumeroFactureRectifie { get; set; }

        [DataMapping(5, DateTimeFormat = "AAAAMMJJ0000")]
        public string DateElaborationFactureRectifie { get; set; }
    }
}
