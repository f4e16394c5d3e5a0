namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1321 : organisme complémentaire. Rien ne le remplit encore, il n'est donc jamais
    /// écrit.
    /// </summary>
    internal class OrganismeComplementaire
    {
    }
}
