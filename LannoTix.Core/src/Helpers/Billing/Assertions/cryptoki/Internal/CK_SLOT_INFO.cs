/*
 * Slot description record laid out sequentially with one-byte packing, so the marshaller maps it
 * field by field with no padding between members.
 */
using System.Runtime.InteropServices;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack=1 )]
internal struct CK_SLOT_INFO
{
   /// <summary>
   /// Marshalled inline as exactly 64 bytes, not as a pointer; the text is raw bytes, so CharSet
   /// has no effect on it.
   /// </summary>
   [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] 
   internal byte[] slotDescription;
   [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] 
   internal byte[] manufacturerID;
   internal CK_SLOT_INFO_FLAGS flags;
   internal CK_VERSION hardwareVersion;
   internal CK_VERSION firmwareVersion;
}
