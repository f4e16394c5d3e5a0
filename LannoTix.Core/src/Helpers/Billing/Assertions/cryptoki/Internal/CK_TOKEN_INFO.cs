/*
 * Token description record for native interop: fixed-size byte buffers for text, then flags,
 * session and PIN limits, memory counts, two versions and a time buffer.
 */
using System.Runtime.InteropServices;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

/// <summary>
/// No StructLayout is given, so the default sequential layout with natural alignment applies,
/// unlike the one-byte packing on the slot record; reordering fields changes the native layout.
/// </summary>
internal struct CK_TOKEN_INFO
{
   [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] 
   internal byte[] label;
   [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] 
   internal byte[] manufacturerID;
   [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] 
   internal byte[] model;
   [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] 
   internal byte[] serialNumber;
   internal CK_TOKEN_INFO_FLAGS flags;
   /// <summary>
   /// Each of these counts is a 32-bit uint, so each takes four bytes in the marshalled layout.
   /// </summary>
   internal uint ulMaxSessionCount;
   internal uint ulSessionCount;
   internal uint ulMaxRwSessionCount;
   internal uint ulRwSessionCount;
   internal uint ulMaxPinLen;
   internal uint ulMinPinLen;
   internal uint ulTotalPublicMemory;
   internal uint ulFreePublicMemory;
   internal uint ulTotalPrivateMemory;
   internal uint ulFreePrivateMemory;
   internal CK_VERSION hardwareVersion;
   internal CK_VERSION firmwareVersion;
   /// <summary>
   /// 16-byte time buffer marshalled inline after the two version pairs.
   /// </summary>
   [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] 
   internal byte[] utcTime;
}
