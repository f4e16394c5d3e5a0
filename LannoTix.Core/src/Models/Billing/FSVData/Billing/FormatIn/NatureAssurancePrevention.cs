namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1514 : nature d'assurance prévention. Rien ne le remplit encore, il n'est donc
    /// jamais écrit.
    /// </summary>
    internal class NatureAssurancePrevention
    {
    }
}
