using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Fields at indexes 0 and 1 identify the STS module and its table version.
    /// </summary>
    internal class ModuleTarificationComplementaire
    {
        /// <summary>
        /// Numéro d’identification du module STS
        /// </summary>
        [DataMapping(0)]
        public char IdentifiantModuleSts { get; set; }

        /// <summary>
        /// Version table de votation du module STS
        /// </summary>
        [DataMapping(1)]
        public string VersionTableModuleSts { get; set; }
    }
}
