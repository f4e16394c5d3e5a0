using System;
using System.Runtime.InteropServices;

namespace LannoTix.Core.Library
{
    /// <summary>
    /// PC/SC (winscard) : la liste des lecteurs de cartes et la présence d'une carte dans chacun.
    /// DWORD et LONG sont des long C (CULong, CLong) : 32 bits sous Windows, 64 bits sous pcsc-lite.
    /// </summary>
    internal class WinscardInterop
    {
        public const uint SCARD_SCOPE_USER = 0;
        public const uint SCARD_STATE_UNAWARE = 0x0000;
        public const uint SCARD_STATE_PRESENT = 0x0020;
        public const long SCARD_S_SUCCESS = 0;

        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct SCARD_READERSTATE
        {
            public IntPtr szReader;
            public IntPtr pvUserData;
            public CULong dwCurrentState;
            public CULong dwEventState;
            public CULong cbAtr;
            public fixed byte rgbAtr[36];
        }

        [DllImport("winscard")]
        public static extern CLong SCardEstablishContext(CULong dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard")]
        public static extern CLong SCardReleaseContext(IntPtr hContext);

        [DllImport("winscard", CharSet = CharSet.Ansi)]
        public static extern unsafe CLong SCardListReaders(IntPtr hContext, string mszGroups, byte* mszReaders, CULong* pcchReaders);

        [DllImport("winscard", CharSet = CharSet.Ansi)]
        public static extern unsafe CLong SCardGetStatusChange(IntPtr hContext, CULong dwTimeout, SCARD_READERSTATE* rgReaderStates, CULong cReaders);
    }
}
