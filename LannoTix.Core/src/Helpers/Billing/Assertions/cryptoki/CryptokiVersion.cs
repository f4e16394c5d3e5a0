namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Version PKCS #11 (CK_VERSION) : majeure et mineure.
    /// </summary>
    public struct CryptokiVersion
    {
        public byte Major;
        public byte Minor;
    }
}
