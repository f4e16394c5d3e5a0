namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1515 : soins médicaux gratuits. Rien ne le remplit encore, il n'est donc jamais
    /// écrit.
    /// </summary>
    internal class NatureAssuranceSoinsMedicauxGratuits
    {
    }
}
