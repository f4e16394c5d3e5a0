/*
 * Exception for PKCS #11 failures. Check turns a nonzero return code into an exception carrying
 * that code. The message constructor covers failures that have no code, such as a missing module
 * setting.
 */
using System;
using System.Runtime.InteropServices;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Une fonction PKCS #11 a répondu autre chose que CKR_OK.
    /// </summary>
    public class CryptokiException : Exception
    {
        public CryptokiException(CK_RV returnValue) : base(returnValue.ToString())
        {
            ReturnValue = returnValue;
        }

        public CryptokiException(string message) : base(message)
        {
        }

        public CK_RV ReturnValue { get; }

        internal static void Check(CULong rv)
        {
            // Zero is CKR_OK. Any other value is thrown, whether or not CK_RV names it.
            if (rv.Value != 0)
                throw new CryptokiException((CK_RV)rv.Value);
        }
    }
}
