namespace LannoTix.Core.ViewModels.Billing;

/// <summary>
/// États pour la lecture de la CPS
/// </summary>
internal enum ReadCpsState
{
    /// <summary>
    /// CPS 1 – Saisie du code PIN
    /// </summary>
    EnterPassword,

    /// <summary>
    /// CPS 2 – Sélection de la situation d'exercice
    /// </summary>
    SelectSituation,

    /// <summary>
    /// CPS 3 – CPS non insérée
    /// </summary>
    NoCard,

    /// <summary>
    /// CPS 4 – CPS insérée et lue (OK)
    /// </summary>
    CardOk,
}
