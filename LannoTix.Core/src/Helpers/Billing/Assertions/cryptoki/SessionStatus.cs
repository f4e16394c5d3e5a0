namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// État d'une session sur la carte : invalide, ouverte avec le code porteur présenté, ou
    /// ouverte sans lui.
    /// </summary>
    public enum SessionStatus
    {
        Ko,
        PinActif,
        PinInactif,
    }
}
