using System;
using System.Runtime.InteropServices;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

/// <summary>
/// The functions of a PKCS #11 module this layer calls, taken from the module's CK_FUNCTION_LIST.
/// Every CK_ULONG is a C unsigned long (CULong): 32 bits on Windows, the pointer size elsewhere.
/// </summary>
internal unsafe class CK_FUNCTION_LIST
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_GetFunctionList(IntPtr* ppFunctionList);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_Initialize(IntPtr pInitArgs);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_GetSlotList(byte tokenPresent, CULong* pSlotList, CULong* pulCount);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_GetSlotInfo(CULong slotID, byte* pInfo);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_OpenSession(CULong slotID, CULong flags, IntPtr pApplication, IntPtr notify, CULong* phSession);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_GetSessionInfo(CULong hSession, CULong* pInfo);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_Login(CULong hSession, CULong userType, byte* pPin, CULong ulPinLen);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_GetAttributeValue(CULong hSession, CULong hObject, byte* pTemplate, CULong ulCount);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_FindObjectsInit(CULong hSession, byte* pTemplate, CULong ulCount);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_FindObjects(CULong hSession, CULong* phObject, CULong ulMaxObjectCount, CULong* pulObjectCount);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_FindObjectsFinal(CULong hSession);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_SignInit(CULong hSession, byte* pMechanism, CULong hKey);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CULong C_Sign(CULong hSession, byte* pData, CULong ulDataLen, byte* pSignature, CULong* pulSignatureLen);

    public C_Initialize Initialize;
    public C_GetSlotList GetSlotList;
    public C_GetSlotInfo GetSlotInfo;
    public C_OpenSession OpenSession;
    public C_GetSessionInfo GetSessionInfo;
    public C_Login Login;
    public C_GetAttributeValue GetAttributeValue;
    public C_FindObjectsInit FindObjectsInit;
    public C_FindObjects FindObjects;
    public C_FindObjectsFinal FindObjectsFinal;
    public C_SignInit SignInit;
    public C_Sign Sign;

    /// <summary>
    /// Reads the list the module's C_GetFunctionList returns: a CK_VERSION (2 bytes) then one
    /// pointer per function in the order of the standard. Windows modules pack it to 1 byte;
    /// elsewhere the pointers are aligned.
    /// </summary>
    public CK_FUNCTION_LIST(IntPtr module)
    {
        var getFunctionList = Helper.GetDelegateForFunctionPointer<C_GetFunctionList>(NativeLibrary.GetExport(module, "C_GetFunctionList"));
        IntPtr pointer;
        var rv = (CK_RV)getFunctionList(&pointer).Value;
        if (rv != CK_RV.CKR_OK)
            throw new CryptokiException(rv);
        var list = pointer;

        var first = OperatingSystem.IsWindows() ? 2 : IntPtr.Size;
        T Function<T>(int index) => Helper.GetDelegateForFunctionPointer<T>(Marshal.ReadIntPtr(list, first + index * IntPtr.Size));

        Initialize = Function<C_Initialize>(0);
        GetSlotList = Function<C_GetSlotList>(4);
        GetSlotInfo = Function<C_GetSlotInfo>(5);
        OpenSession = Function<C_OpenSession>(12);
        GetSessionInfo = Function<C_GetSessionInfo>(15);
        Login = Function<C_Login>(18);
        GetAttributeValue = Function<C_GetAttributeValue>(24);
        FindObjectsInit = Function<C_FindObjectsInit>(26);
        FindObjects = Function<C_FindObjects>(27);
        FindObjectsFinal = Function<C_FindObjectsFinal>(28);
        SignInit = Function<C_SignInit>(42);
        Sign = Function<C_Sign>(43);
    }

    /// <summary>
    /// Size of a CK_ATTRIBUTE or CK_MECHANISM ({CK_ULONG, pointer, CK_ULONG}) in the module's ABI,
    /// and the offsets of its pointer and its length.
    /// </summary>
    public static int TemplateSize => OperatingSystem.IsWindows() ? 8 + IntPtr.Size : 3 * IntPtr.Size;
    public static int PointerOffset => OperatingSystem.IsWindows() ? 4 : IntPtr.Size;
    public static int LengthOffset => PointerOffset + IntPtr.Size;

    /// <summary>
    /// Writes one {type, pValue, length} entry of a template at index i.
    /// </summary>
    public static void WriteTemplate(byte* template, int i, ulong type, IntPtr value, ulong length)
    {
        var entry = template + i * TemplateSize;
        WriteULong(entry, type);
        *(IntPtr*)(entry + PointerOffset) = value;
        WriteULong(entry + LengthOffset, length);
    }

    public static IntPtr ReadTemplatePointer(byte* template, int i) => *(IntPtr*)(template + i * TemplateSize + PointerOffset);

    public static ulong ReadTemplateLength(byte* template, int i) => ReadULong(template + i * TemplateSize + LengthOffset);

    private static void WriteULong(byte* p, ulong value)
    {
        if (sizeof(CULong) == 4)
            *(uint*)p = (uint)value;
        else
            *(ulong*)p = value;
    }

    private static ulong ReadULong(byte* p) => sizeof(CULong) == 4 ? *(uint*)p : *(ulong*)p;
}
