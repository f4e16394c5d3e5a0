namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Mécanismes PKCS #11 (valeurs CKM_* du standard).
    /// </summary>
    public enum MechanismType : uint
    {
        SHA256_RSA_PKCS = 0x40,
    }
}
