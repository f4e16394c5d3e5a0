/*
 * Wraps a PKCS#11 object handle and reads its attributes through the Session assigned to it, so
 * Session must be set before either attribute reader is used. AttributeValues asks the session for
 * the CKA_VALUE and CKA_LABEL attributes once and caches the result; each entry keeps only the
 * returned type, with a null data argument. GetAttribute makes a fresh session call every time and
 * copies the native value bytes into a managed array.
 */
using System.Runtime.InteropServices;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    public class CryptokiObject
    {
        private System.UInt32 handle;
        private CryptokiAttribute[] attributes;

        public CryptokiObject(uint handle)
        {
            this.handle = handle;
        }

        public uint Handle
        {
            get { return handle; }
        }

        internal Session Session { private get; set; }

        public CryptokiAttribute[] AttributeValues
        {
            get
            {
                // The attribute list is fetched only while the cache is null, so later reads
                // return the same array until the setter replaces it.
                if (attributes == null)
                {
                    var attr_types = new Internal.CK_ATTRIBUTE_TYPE[2] {
                    Internal.CK_ATTRIBUTE_TYPE.CKA_VALUE,
                    Internal.CK_ATTRIBUTE_TYPE.CKA_LABEL
                };
                    var attrs = Session.GetAttributeValue(handle, attr_types);
                    attributes = new CryptokiAttribute[attrs.Length];
                    for (int i = 0; i < attrs.Length; i++)
                    {
                        // The native type value is cast straight to CryptokiType, so the two enums
                        // must share numeric values.
                        attributes[i] = new CryptokiAttribute((CryptokiAttribute.CryptokiType)attrs[i].type, null);
                    }
                }
                return attributes;
            }
            set
            {
                attributes = value;
            }
        }

        public CryptokiAttribute GetAttribute(CryptokiAttribute.CryptokiType attribute_type)
        {
            var attr_types = new Internal.CK_ATTRIBUTE_TYPE[1] { (Internal.CK_ATTRIBUTE_TYPE)attribute_type };
            var attrs = Session.GetAttributeValue(handle, attr_types);

            // The length reported by the session sets the copy size; Convert.ToInt32 throws
            // OverflowException if the value does not fit in an int.
            int length = System.Convert.ToInt32(attrs[0].ulValueLen);
            byte[] data = new byte[length];
            Marshal.Copy(attrs[0].pValue, data, 0, length);

            return new CryptokiAttribute(attrs[0].type, data);
        }
    }
}
