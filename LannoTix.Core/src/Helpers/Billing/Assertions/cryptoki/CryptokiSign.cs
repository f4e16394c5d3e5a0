/*
 * Signs a slice of a byte array with one card key and mechanism. Each Sign call writes the
 * mechanism in the module's layout, runs C_SignInit, then calls C_Sign twice: first to get the
 * signature length, then to get the bytes.
 */
using System;
using System.Runtime.InteropServices;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Signature par la carte (C_SignInit puis C_Sign) avec une de ses clés.
    /// </summary>
    public class CryptokiSign
    {
        private readonly Session _session;
        private readonly Mechanism _mechanism;
        private readonly CryptokiKey _key;

        public CryptokiSign(Session session, Mechanism mechanism, CryptokiKey key)
        {
            _session = session;
            _mechanism = mechanism;
            _key = key;
        }

        public unsafe byte[] Sign(byte[] data, int offset, int length)
        {
            var functions = _session.Cryptoki.Functions;
            var parameter = _mechanism.Parameter ?? [];
            var mechanism = stackalloc byte[CK_FUNCTION_LIST.TemplateSize];
            fixed (byte* pParameter = parameter)
            fixed (byte* pData = data)
            {
                // A null mechanism parameter is treated as empty, and an empty one is passed as a
                // null pointer with length 0.
                CK_FUNCTION_LIST.WriteTemplate(mechanism, 0, (ulong)_mechanism.Type, parameter.Length == 0 ? IntPtr.Zero : (IntPtr)pParameter, (ulong)parameter.Length);
                // The init is repeated on every call, because a C_Sign that returns the signature
                // ends the operation in the module. The earlier length query does not end it.
                CryptokiException.Check(functions.SignInit(_session.Handle, mechanism, new CULong(_key.Handle)));

                // The signature's length first, then the signature.
                CULong size;
                CryptokiException.Check(functions.Sign(_session.Handle, pData + offset, new CULong((uint)length), null, &size));
                var signature = new byte[(int)size.Value];
                fixed (byte* pSignature = signature)
                {
                    CryptokiException.Check(functions.Sign(_session.Handle, pData + offset, new CULong((uint)length), pSignature, &size));
                }
                // The module can report a smaller size on the second call than on the first, so
                // only the bytes it actually wrote are returned.
                return signature.AsSpan(0, (int)size.Value).ToArray();
            }
        }
    }
}
