using System;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

/// <summary>
/// An attribute as C_GetAttributeValue returns it: pValue points to ulValueLen bytes that stay
/// valid until the session's next C_GetAttributeValue call.
/// </summary>
public struct CK_ATTRIBUTE
{
    public CK_ATTRIBUTE_TYPE type;
    public IntPtr pValue;
    public ulong ulValueLen;
}
