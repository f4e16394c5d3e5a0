using System;
using LannoTix.Core.Models.Billing.Facturation.InformationsDesPrestations;

namespace LannoTix.Core.Models.Billing.Facturation;

/// <summary>
/// Saisie des informations de prestation : la date de facturation (IP-01) et la prestation en cours
/// (IP-02 à IP-08).
/// </summary>
class InfoPrestations
{
    public DateTime FacturationDate { get; set; }

    public IpPrestation Prestation { get; set; } = new();
}
