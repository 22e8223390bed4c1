/*
 * A disposable Windows file system item whose private constructor takes a kernel file handle. Its
 * static members create or open items by path or by item id, and map between paths and item ids.
 * Disposal follows the standard pattern, with a flag that turns every call after the first into a
 * no-op.
 */
using System;
using System.IO;
using static Vanara.PInvoke.Kernel32;

namespace VirtualFile.Windows.FileSystem
{
    public partial class WindowsFileSystemItem : IDisposable
    {
        private bool isDispose = false;
        private WindowsFileSystemItem(SafeHFILE handle)
        {

        }

        internal static WindowsFileSystemItem CreateFileSystemItem(string path, FileMode mode, System.IO.FileShare share)
        {
            return null;
        }

        /// <summary>
        /// This overload takes an explicit access mask, while the one above takes only mode and
        /// share.
        /// </summary>
        internal static WindowsFileSystemItem CreateFileSystemItem(string path, Vanara.PInvoke.Kernel32.FileAccess Access, FileMode mode, System.IO.FileShare share)
        {
            return null;
        }

        public byte[] GetItemId()
        {
            return null;
        }

        public static byte[] GetItemIdByPath(string path)
        {
            return null;
        }

        public static WindowsFileSystemItem OpenByItemId(
            byte[] itemId,
            Vanara.PInvoke.Kernel32.FileAccess access,
            System.IO.FileShare share)
        {
            return null;
        }

        public static string GetPathByItemId(byte[] itemId)
        {
            return null;
        }

        private static string GetVolumeInformation(ulong lpVolumeSerialNumber)
        {
            return null;
        }

        #region Dispose
        /// <summary>
        /// disposing is true when the call comes from the public Dispose. That is the branch where
        /// owned managed resources belong.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDispose)
            {
                if (disposing)
                {

                }

                // The flag is set whether or not disposing is true, so a second call from either
                // path returns at once.
                isDispose = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
