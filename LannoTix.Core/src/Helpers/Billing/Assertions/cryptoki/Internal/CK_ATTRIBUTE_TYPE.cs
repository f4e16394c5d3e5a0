namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

/// <summary>
/// Attribute types of PKCS #11 objects (the values of the standard).
/// </summary>
public enum CK_ATTRIBUTE_TYPE : uint
{
    CKA_CLASS = 0x0,
    CKA_TOKEN = 0x1,
    CKA_PRIVATE = 0x2,
    CKA_LABEL = 0x3,
    CKA_VALUE = 0x11,
}
