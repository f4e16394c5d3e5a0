namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
    /// <summary>
    /// CarteVitale is set to 4; the earlier members take 0 to 2.
    /// </summary>
    enum NaturePieceJustificative
    {
        /// <summary>
        ///     Pas de nature de pièce justificative
        /// </summary>
        None,

        /// <summary>
        ///     Document
        /// </summary>
        Document,

        /// <summary>
        ///     Carte AMO ou AMC ou SESAM-VITALE lue en mode dégradé
        /// </summary>
        CarteAssuréOuTelematique,

        /// <summary>
        ///     Carte SESAM-VITALE
        /// </summary>
        CarteVitale = 4
    }
}
