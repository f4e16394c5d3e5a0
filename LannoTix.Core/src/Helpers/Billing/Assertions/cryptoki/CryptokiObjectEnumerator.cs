/*
 * Runs one PKCS #11 object search on a session. The constructor copies the attribute template to
 * native memory and starts the search. GetObjects fetches batches of matching handles as
 * CryptokiObject instances bound to the session, and Close ends the search. PKCS #11 allows one
 * active search per session, so Close is needed before that session starts another.
 */
using System;
using System.Runtime.InteropServices;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Recherche des objets de la carte dont les attributs valent ceux donnés (C_FindObjectsInit),
    /// jusqu'à Close.
    /// </summary>
    public class CryptokiObjectEnumerator
    {
        private readonly Session _session;

        public unsafe CryptokiObjectEnumerator(Session session, CryptokiAttribute[] attributes)
        {
            _session = session;
            var values = new IntPtr[attributes.Length];
            // One entry of TemplateSize bytes per attribute, each holding the type, a value
            // pointer and a length in the module's layout.
            var template = stackalloc byte[CK_FUNCTION_LIST.TemplateSize * attributes.Length];
            try
            {
                for (var i = 0; i < attributes.Length; i++)
                {
                    var value = NativeValue(attributes[i]);
                    // At least one byte is allocated, so an empty value still gets a valid pointer
                    // while its length in the template stays 0.
                    values[i] = Marshal.AllocHGlobal(Math.Max(value.Length, 1));
                    Marshal.Copy(value, 0, values[i], value.Length);
                    CK_FUNCTION_LIST.WriteTemplate(template, i, (ulong)attributes[i].Type, values[i], (ulong)value.Length);
                }
                CryptokiException.Check(session.Cryptoki.Functions.FindObjectsInit(session.Handle, template, new CULong((uint)attributes.Length)));
            }
            finally
            {
                // The native copies are freed as soon as FindObjectsInit returns, so the search
                // relies on the module not keeping these pointers. Entries still IntPtr.Zero after
                // an early failure are ignored by FreeHGlobal.
                foreach (var value in values)
                    Marshal.FreeHGlobal(value);
            }
        }

        /// <summary>
        /// CKA_CLASS is a CK_ULONG: its value is written at the module's width.
        /// </summary>
        private static unsafe byte[] NativeValue(CryptokiAttribute attribute)
        {
            if (attribute.Type != CK_ATTRIBUTE_TYPE.CKA_CLASS)
                return attribute.Value;
            // The class is read as a 4-byte number in machine byte order, then widened if needed.
            // On a little-endian machine, class 3 becomes 03 00 00 00 with a 32-bit CK_ULONG, or
            // eight bytes 03 00 00 00 00 00 00 00 with a 64-bit one.
            var value = BitConverter.ToUInt32(attribute.Value, 0);
            return sizeof(CULong) == 4 ? BitConverter.GetBytes(value) : BitConverter.GetBytes((ulong)value);
        }

        public unsafe CryptokiObject[] GetObjects(uint maxCount)
        {
            // At most maxCount handles per call. The module writes how many it found into count,
            // zero once the search is exhausted, and only that many are wrapped.
            var handles = new CULong[maxCount];
            CULong count;
            fixed (CULong* p = handles)
            {
                CryptokiException.Check(_session.Cryptoki.Functions.FindObjects(_session.Handle, p, new CULong(maxCount), &count));
            }

            var objects = new CryptokiObject[(int)count.Value];
            for (var i = 0; i < objects.Length; i++)
            {
                objects[i] = new CryptokiObject((uint)handles[i].Value) { Session = _session };
            }
            return objects;
        }

        public void Close()
        {
            CryptokiException.Check(_session.Cryptoki.Functions.FindObjectsFinal(_session.Handle));
        }
    }
}
