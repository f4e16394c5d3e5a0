namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
    /// <summary>
    ///     Classe des données Type de cartes des Professionnels de Santé
    /// </summary>
    enum TypeCartePS
    {
        /// <summary>
        /// Values carry no explicit numbers.
        /// </summary>
        CPS,

        CPF,

        CDE,

        CDA,

        CPM
    }
}
