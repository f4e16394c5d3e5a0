/*
 * Holds one PKCS #11 attribute as its type and the raw bytes of its value.
 * CryptokiObjectEnumerator uses it as an entry of its search template.
 */
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Un attribut d'objet PKCS #11 et sa valeur brute.
    /// </summary>
    public class CryptokiAttribute
    {
        /// <summary>
        /// Each member takes the value of the matching CK_ATTRIBUTE_TYPE entry, so the cast in the
        /// first constructor keeps the number unchanged.
        /// </summary>
        public enum CryptokiType : uint
        {
            Class = CK_ATTRIBUTE_TYPE.CKA_CLASS,
            Token = CK_ATTRIBUTE_TYPE.CKA_TOKEN,
            Private = CK_ATTRIBUTE_TYPE.CKA_PRIVATE,
            Label = CK_ATTRIBUTE_TYPE.CKA_LABEL,
            Value = CK_ATTRIBUTE_TYPE.CKA_VALUE,
        }

        public CryptokiAttribute(CryptokiType type, byte[] value) : this((CK_ATTRIBUTE_TYPE)type, value)
        {
        }

        public CryptokiAttribute(CK_ATTRIBUTE_TYPE type, byte[] value)
        {
            Type = type;
            Value = value;
        }

        public CK_ATTRIBUTE_TYPE Type { get; }

        /// <summary>
        /// Stored as given. For CKA_CLASS, it must hold at least four bytes, because the enumerator
        /// reads them as a number.
        /// </summary>
        public byte[] Value { get; }
    }
}
