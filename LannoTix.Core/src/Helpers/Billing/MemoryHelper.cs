/*
 * Helpers for byte arrays and unmanaged memory. They pad and trim arrays, copy native buffers into
 * managed arrays, format and parse space-separated hex, allocate unmanaged copies of arrays, and
 * marshal a byte array into a structure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace LannoTix.Core.Helpers.Billing
{
    internal static class MemoryHelper
    {
        /// <summary>
        /// Zero bytes are added after the existing ones, and a shorter target truncates. For
        /// example, [1,2] with length 4 gives [1,2,0,0]. When the lengths already match, the same
        /// array instance is returned.
        /// </summary>
        public static byte[] AddLeadingZero(this byte[] actualArray, int newLength)
        {
            var length = actualArray.Length;
            if (length == newLength)
            {
                return actualArray;
            }
            var newArray = new byte[newLength];
            Array.Copy(actualArray, newArray, Math.Min(length, newLength));
            for (int i = length; i < newLength; i++)
            {
                newArray[i] = 0;
            }

            actualArray = newArray;
            return actualArray;
        }

        /// <summary>
        /// Trailing zero bytes are dropped from the end: [5,0,0] gives [5], and an all-zero or
        /// empty array gives an empty one.
        /// </summary>
        public static byte[] RemoveLeadingZero(this byte[] sizeHeader)
        {
            int length = sizeHeader.Length - 1;
            while (length >= 0 && sizeHeader[length] == 0)
            {
                length--;
            }

            var data = new byte[length + 1];
            Array.Copy(sizeHeader, data, length + 1);
            return data;
        }

        public static unsafe byte[] ReadMemory(void** pointer, int length)
        {
            // Dereferences the pointer-to-pointer and copies length bytes from the address stored
            // there.
            void* ptr = (void*)(*(IntPtr*)pointer);
            var buffer = new IntPtr(ptr);
            return buffer.ReadMemory(length);
        }

        public static byte[] ReadMemory(this IntPtr buffer, int length)
        {
            var actualBuffer = new byte[length];
            Marshal.Copy(buffer, actualBuffer, 0, length);
            return actualBuffer;
        }

        public static unsafe string ToHexString(void** pointer, int length)
        {
            void* ptr = (void*)(*(IntPtr*)pointer);
            var buffer = new IntPtr(ptr);
            return buffer.ToHexString(length);
        }

        public static string ToHexString(this IntPtr buffer, int length)
        {
            // Produces uppercase pairs separated by single spaces, such as "0A 1B".
            return BitConverter.ToString(buffer.ReadMemory(length)).Replace("-", " ");
        }

        public static string ToHexString(this IEnumerable<byte> array)
        {
            return BitConverter.ToString(array.ToArray()).Replace("-", " ");
        }

        public static string ToHexString(this int res)
        {
            // GetBytes follows machine byte order, so on little-endian hardware 1 gives "01 00 00
            // 00".
            return BitConverter.GetBytes(res).ToHexString();
        }

        public static string ToHexString(this byte[] array)
        {
            return BitConverter.ToString(array).Replace("-", " ");
        }

        public static string ToHexString(this byte array)
        {
            // A single byte gives two characters, such as "0A".
            return BitConverter.ToString(new []{array});
        }

        public static byte[] ToByteArray(this string hex)
        {
            // Spaces are removed and each character pair is parsed as base 16, so "0A 1B" gives
            // [0x0A, 0x1B]. An odd length makes the last Substring throw
            // ArgumentOutOfRangeException.
            hex = hex.Replace(" ", "");
            var NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (var i = 0; i < NumberChars; i += 2)
            {
                var s = hex.Substring(i, 2);
                bytes[i / 2] = Convert.ToByte(s, 16);
            }
            return bytes;
        }

        public static IntPtr ToIntPtr(this string hex, out int size)
        {
            return hex.ToByteArray().ToIntPtr(out size);
        }

        public static unsafe IntPtr ToIntPtr(void** pointer)
        {
            void* ptr = (void*)(*(IntPtr*)pointer);
            var buffer = new IntPtr(ptr);
            return buffer;
        }

        public static unsafe IntPtr ToIntPtr(void* pointer)
        {
            var buffer = new IntPtr(pointer);
            return buffer;
        }

        public static IntPtr ToIntPtr(this byte[] byteArray, out int size)
        {
            size = byteArray.Length;
            // The caller owns this unmanaged block and must release it with Marshal.FreeHGlobal,
            // and size reports its byte count.
            var pointer = Marshal.AllocHGlobal(byteArray.Length);
            Marshal.Copy(byteArray, 0, pointer, byteArray.Length);
            return pointer;
        }

        public static T ByteArrayToStruct<T>(byte[] bytes)
        {
            // The array is pinned so its address stays fixed while PtrToStructure reads it, and
            // the handle is freed afterwards.
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var stuff = (T) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return stuff;
        }
    }
}
