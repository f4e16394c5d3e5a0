/*
 * Copies synchronously from the source's current position to its end in 4096-byte chunks, writing
 * only as many bytes as each read returned.
 */
using System.IO;

namespace LannoTix.Core.Extensions
{
    public static class StreamExtensions
    {
        const int BufferSize = 4096;

        public static void CopyStream(this Stream src, Stream dest)
        {
            var buffer = new byte[BufferSize];
            int n;
            while ((n = src.Read(buffer, 0, buffer.Length)) > 0)
                dest.Write(buffer, 0, n);
        }
    }
}
