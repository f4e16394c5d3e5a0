namespace LannoTix.Core.ViewModels.Billing;

/// <summary>
/// État Information sur la prestation (IP), transverse à toutes les parties de l'IHM (espace, sélecteur, prestation)
/// </summary>
internal enum InformationsPrestationsState
{
    /// <summary>
    /// IP-01 – Information sur la facture
    /// </summary>
    Ip01InformationFacture,

    /// <summary>
    /// IP-02 à 08 – Information sur la prestation
    /// </summary>
    Ip02_08InformationExecutionPrestation,
}
