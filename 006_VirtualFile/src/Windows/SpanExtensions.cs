using System;

namespace VirtualFile.Windows
{
    internal static class SpanExtensions
    {
        /// <summary>
        /// Address of the first byte; null for an empty span. The memory must be pinned by the caller while
        /// the address is in use.
        /// </summary>
        internal static unsafe byte* GetPointer(this ReadOnlySpan<byte> span)
        {
            fixed (byte* p = span)
            {
                return p;
            }
        }
    }
}
