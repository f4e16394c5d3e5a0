using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Le module PKCS #11 de la CPS, chargé une fois par processus. Son fichier est donné par le
    /// réglage CPS_PKCS11_MODULE (chemin ou nom de bibliothèque).
    /// </summary>
    public class Cryptoki
    {
        private static readonly Lazy<Cryptoki> _instance = new(() => new Cryptoki(Environment.GetEnvironmentVariable("CPS_PKCS11_MODULE")));

        public static Cryptoki Instance => _instance.Value;

        internal CK_FUNCTION_LIST Functions { get; }

        private Cryptoki(string module)
        {
            if (string.IsNullOrEmpty(module))
                throw new CryptokiException("Module PKCS#11 de la CPS non configuré (CPS_PKCS11_MODULE)");

            Functions = new CK_FUNCTION_LIST(NativeLibrary.Load(module));
            var rv = Functions.Initialize(IntPtr.Zero);
            if ((CK_RV)rv.Value != CK_RV.CKR_CRYPTOKI_ALREADY_INITIALIZED)
                CryptokiException.Check(rv);
        }

        /// <summary>
        /// The slots of the module; with tokenPresent, only those holding a card.
        /// </summary>
        public unsafe List<Slot> GetSlotList(bool tokenPresent)
        {
            CULong count;
            CryptokiException.Check(Functions.GetSlotList((byte)(tokenPresent ? 1 : 0), null, &count));
            var ids = new CULong[(int)count.Value];
            fixed (CULong* p = ids)
            {
                CryptokiException.Check(Functions.GetSlotList((byte)(tokenPresent ? 1 : 0), p, &count));
            }

            var slots = new List<Slot>();
            for (var i = 0; i < (int)count.Value; i++)
            {
                slots.Add(new Slot(this, ids[i]));
            }
            return slots;
        }
    }
}
