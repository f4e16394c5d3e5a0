namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
    /// <summary>
    /// Indique le cadre de remboursement de prestation pour le porteur, pour le service et pour le moment accueillis
    /// </summary>
    enum CadreRemboursementEnum
    {
        /// <summary>
        /// Values start at 1, so a default of 0 is not a valid value.
        /// </summary>
        PasDeTiersPayant = 1,
        TiersPayantSurLaPartObligatoireSeulement = 2,
        TiersPayantSurLaPartObligatoireEtLaPartComplémentaire = 3,
        TiersPayantSurLaPartComplémentaireDansLeCadreDUne = 4,
        TiersPayantIntégralPourLeCompteDesRégimesSNCFRATPOuMines = 5,
    }
}
