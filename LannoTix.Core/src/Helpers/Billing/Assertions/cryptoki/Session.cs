using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Une session ouverte sur la carte d'un slot.
    /// </summary>
    public class Session
    {
        public enum SessionFlag : uint
        {
            ReadWrite = CK_SESSION_INFO_FLAGS.CKF_RW_SESSION | CK_SESSION_INFO_FLAGS.CKF_SERIAL_SESSION,
        }

        public enum UserType : uint
        {
            User = CK_USER_TYPE.CKU_USER,
        }

        private readonly List<IntPtr> _attributeValues = new();

        internal Session(Cryptoki cryptoki, CULong handle)
        {
            Cryptoki = cryptoki;
            Handle = handle;
        }

        internal Cryptoki Cryptoki { get; }

        internal CULong Handle { get; }

        /// <summary>
        /// From C_GetSessionInfo: the user functions are open (states 1 and 3) once the PIN was
        /// presented; Ko when the session is no longer valid.
        /// </summary>
        public unsafe SessionStatus Etat
        {
            get
            {
                // CK_SESSION_INFO: slotID, state, flags, ulDeviceError, all CK_ULONG.
                var info = stackalloc CULong[4];
                if (Cryptoki.Functions.GetSessionInfo(Handle, info).Value != 0)
                    return SessionStatus.Ko;
                var state = info[1].Value;
                return state == 1 || state == 3 ? SessionStatus.PinActif : SessionStatus.PinInactif;
            }
        }

        public unsafe void Login(UserType userType, string pin)
        {
            var bytes = Encoding.ASCII.GetBytes(pin);
            fixed (byte* p = bytes)
            {
                var rv = Cryptoki.Functions.Login(Handle, new CULong((uint)userType), p, new CULong((uint)bytes.Length));
                if ((CK_RV)rv.Value != CK_RV.CKR_USER_ALREADY_LOGGED_IN)
                    CryptokiException.Check(rv);
            }
        }

        /// <summary>
        /// Reads the attributes of an object. The values are left in memory the session owns, valid
        /// until its next call of this method.
        /// </summary>
        internal unsafe CK_ATTRIBUTE[] GetAttributeValue(uint handle, CK_ATTRIBUTE_TYPE[] types)
        {
            foreach (var value in _attributeValues)
                Marshal.FreeHGlobal(value);
            _attributeValues.Clear();

            var template = stackalloc byte[CK_FUNCTION_LIST.TemplateSize * types.Length];
            for (var i = 0; i < types.Length; i++)
                CK_FUNCTION_LIST.WriteTemplate(template, i, (ulong)types[i], IntPtr.Zero, 0);
            // First the lengths, then the values into buffers of those lengths.
            CryptokiException.Check(Cryptoki.Functions.GetAttributeValue(Handle, new CULong(handle), template, new CULong((uint)types.Length)));
            for (var i = 0; i < types.Length; i++)
            {
                var length = CK_FUNCTION_LIST.ReadTemplateLength(template, i);
                var value = Marshal.AllocHGlobal((int)Math.Max(length, 1));
                _attributeValues.Add(value);
                CK_FUNCTION_LIST.WriteTemplate(template, i, (ulong)types[i], value, length);
            }
            CryptokiException.Check(Cryptoki.Functions.GetAttributeValue(Handle, new CULong(handle), template, new CULong((uint)types.Length)));

            var attributes = new CK_ATTRIBUTE[types.Length];
            for (var i = 0; i < types.Length; i++)
            {
                attributes[i] = new CK_ATTRIBUTE
                {
                    type = types[i],
                    pValue = CK_FUNCTION_LIST.ReadTemplatePointer(template, i),
                    ulValueLen = CK_FUNCTION_LIST.ReadTemplateLength(template, i),
                };
            }
            return attributes;
        }
    }
}
