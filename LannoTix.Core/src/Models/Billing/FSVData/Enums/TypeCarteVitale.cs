namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
    /// <summary>
    ///     Classe des données Type de CV
    /// </summary>
    enum TypeCarteVitale
    {
        /// <summary>
        ///     Vitale 1
        /// </summary>
        R,

        /// <summary>
        ///     Vitale 2
        /// </summary>
        T,

        /// <summary>
        ///     Démo
        /// </summary>
        D
    }
}
