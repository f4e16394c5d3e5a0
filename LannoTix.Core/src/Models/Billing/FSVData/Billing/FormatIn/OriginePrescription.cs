namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1230 : origine de la prescription. Rien ne le remplit encore, il n'est donc jamais
    /// écrit.
    /// </summary>
    internal class OriginePrescription
    {
    }
}
