namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Une clé de la carte, désignée par son handle d'objet.
    /// </summary>
    public class CryptokiKey
    {
        public CryptokiKey(uint handle)
        {
            Handle = handle;
        }

        public uint Handle { get; }
    }
}
