using System;
using System.Runtime.InteropServices;
using System.Text;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    /// <summary>
    /// Un lecteur (slot) du module PKCS #11.
    /// </summary>
    public class Slot
    {
        public class SlotInfo
        {
            internal SlotInfo(string description)
            {
                Description = description;
            }

            /// <summary>
            /// slotDescription, sans les blancs de fin.
            /// </summary>
            public string Description { get; }
        }

        private readonly Cryptoki _cryptoki;
        private readonly CULong _id;

        internal unsafe Slot(Cryptoki cryptoki, CULong id)
        {
            _cryptoki = cryptoki;
            _id = id;
            // CK_SLOT_INFO starts with slotDescription[64], in every ABI; the buffer also holds the
            // rest of the structure.
            var info = new byte[256];
            fixed (byte* p = info)
            {
                CryptokiException.Check(cryptoki.Functions.GetSlotInfo(id, p));
            }
            Info = new SlotInfo(Encoding.UTF8.GetString(info, 0, 64).TrimEnd(' ', '\0'));
        }

        public SlotInfo Info { get; }

        public unsafe Session OpenSession(Session.SessionFlag flags)
        {
            CULong handle;
            CryptokiException.Check(_cryptoki.Functions.OpenSession(_id, new CULong((uint)flags), IntPtr.Zero, IntPtr.Zero, &handle));
            return new Session(_cryptoki, handle);
        }
    }
}
