/*
 * Copies a managed byte array into newly allocated unmanaged memory and returns the pointer, which
 * the caller must release with Marshal.FreeHGlobal.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

namespace VirtualFile.Extensions
{
    public static class Extensions
    {
        public static IntPtr MakeIntPrt(this byte[] bytes)
        {
            var intPrt = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, intPrt, bytes.Length);
            return intPrt;
        }
    }
}
