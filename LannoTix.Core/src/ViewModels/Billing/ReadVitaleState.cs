namespace LannoTix.Core.ViewModels.Billing;

/// <summary>
/// États pour la lecture de la carte Vitale
/// </summary>
internal enum ReadVitaleState
{
    /// <summary>
    /// BS 0 – Carte Vitale non insérée
    /// </summary>
    NoCard,

    /// <summary>
    /// BS 0' – Lire la CPS
    /// </summary>
    ReadCPS,

    /// <summary>
    /// BS 01 – Lecture de la carte Vitale
    /// </summary>
    Bs01ReadingVitale,

    /// <summary>
    /// BS 03 – Sélection du bénéficiaire
    /// </summary>
    Bs03SelectBeneficiary,

    /// <summary>
    /// BS 02 – Bénéficiaire lu automatiquement
    /// </summary>
    Bs02ShowBeneficiaryInfo,

    /// <summary>
    /// BS 05 – Demande manuelle ADRI
    /// </summary>
    Bs05AdriManualRequest,

    /// <summary>
    /// BS 20 – Identification du droit AMO
    /// </summary>
    Bs20IdentificationDroitAmo,

    /// <summary>
    /// BS 21 – Sélection du mode de gestion
    /// </summary>
    Bs21SelectGestionMode,

    /// <summary>
    /// BS 22 – Situation spécifique
    /// </summary>
    Bs22SituationSpecifique,

    LoadingVitale,
}
