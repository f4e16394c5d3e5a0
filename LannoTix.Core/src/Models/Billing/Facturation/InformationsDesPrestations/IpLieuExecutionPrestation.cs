namespace LannoTix.Core.Models.Billing.Facturation.InformationsDesPrestations;

/// <summary>
/// Lieu d'exécution d'une prestation (IP-02 à IP-08). Aucun champ n'est encore saisi.
/// </summary>
class IpLieuExecutionPrestation
{
}
