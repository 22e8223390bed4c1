using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using static Vanara.PInvoke.Kernel32;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// Wraps a file or folder opened by path or by its stable item identifier, which stays the same
    /// when the item is renamed or moved.
    /// </summary>
    public partial class WindowsFileSystemItem : IDisposable
    {
        private bool isDispose = false;
        private readonly SafeHFILE handle;

        private WindowsFileSystemItem(SafeHFILE handle)
        {
            this.handle = handle;
        }

        internal static WindowsFileSystemItem CreateFileSystemItem(string path, FileMode mode, System.IO.FileShare share)
        {
            return CreateFileSystemItem(path, Vanara.PInvoke.Kernel32.FileAccess.GENERIC_READ, mode, share);
        }

        internal static WindowsFileSystemItem CreateFileSystemItem(string path, Vanara.PInvoke.Kernel32.FileAccess Access, FileMode mode, System.IO.FileShare share)
        {
            // BACKUP_SEMANTICS lets a folder be opened as well as a file.
            var handle = CreateFile(path, Access, share, null, mode, Vanara.PInvoke.FileFlagsAndAttributes.FILE_FLAG_BACKUP_SEMANTICS, default);
            if (handle.IsInvalid)
                throw new Win32Exception(Marshal.GetLastWin32Error(), path);
            return new WindowsFileSystemItem(handle);
        }

        /// <summary>
        /// 16 bytes: the volume serial number (bytes 0-7) and the file index on that volume (bytes 8-15).
        /// </summary>
        public byte[] GetItemId()
        {
            if (!GetFileInformationByHandle(handle, out var info))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            var id = new byte[16];
            BitConverter.GetBytes((ulong)info.dwVolumeSerialNumber).CopyTo(id, 0);
            BitConverter.GetBytes(((ulong)info.nFileIndexHigh << 32) | info.nFileIndexLow).CopyTo(id, 8);
            return id;
        }

        public static byte[] GetItemIdByPath(string path)
        {
            using (var item = CreateFileSystemItem(path, FileMode.Open, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
            {
                return item.GetItemId();
            }
        }

        public static WindowsFileSystemItem OpenByItemId(
            byte[] itemId,
            Vanara.PInvoke.Kernel32.FileAccess access,
            System.IO.FileShare share)
        {
            if (itemId == null || itemId.Length != 16)
                throw new ArgumentException("An item id is 16 bytes.", nameof(itemId));
            var volume = GetVolumeInformation(BitConverter.ToUInt64(itemId, 0));
            if (volume == null)
                throw new FileNotFoundException("No volume has the serial number of the item id.");
            using (var volumeHandle = CreateFile(volume, 0, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete, null, FileMode.Open,
                       Vanara.PInvoke.FileFlagsAndAttributes.FILE_FLAG_BACKUP_SEMANTICS, default))
            {
                var descriptor = FILE_ID_DESCRIPTOR.Default;
                descriptor.Type = FILE_ID_TYPE.FileIdType;
                descriptor.Id.FileId = BitConverter.ToInt64(itemId, 8);
                var handle = OpenFileById(volumeHandle, descriptor, access, share, null, Vanara.PInvoke.FileFlagsAndAttributes.FILE_FLAG_BACKUP_SEMANTICS);
                if (handle.IsInvalid)
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                return new WindowsFileSystemItem(handle);
            }
        }

        public static string GetPathByItemId(byte[] itemId)
        {
            using (var item = OpenByItemId(itemId, Vanara.PInvoke.Kernel32.FileAccess.FILE_READ_ATTRIBUTES, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
            {
                var path = new StringBuilder(1024);
                if (GetFinalPathNameByHandle(item.handle, path, (uint)path.Capacity, FinalPathNameOptions.FILE_NAME_NORMALIZED) == 0)
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                var result = path.ToString();
                return result.StartsWith(@"\\?\") ? result.Substring(4) : result;
            }
        }

        /// <summary>
        /// The root path of the mounted volume with this serial number; null when none has it.
        /// </summary>
        private static string GetVolumeInformation(ulong lpVolumeSerialNumber)
        {
            foreach (var volume in EnumVolumes())
            {
                if (!Vanara.PInvoke.Kernel32.GetVolumeInformation(volume, out _, out var serial, out _, out _, out _))
                    continue;
                if (serial != lpVolumeSerialNumber)
                    continue;
                if (GetVolumePathNamesForVolumeName(volume, out var paths) && paths.Length > 0)
                    return paths[0];
                return volume;
            }
            return null;
        }

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a repeated Dispose call do nothing, so releasing twice is harmless.
            if (!isDispose)
            {
                if (disposing)
                {
                    handle?.Dispose();
                }

                // Set whether or not disposing is true, so the release path runs at most once.
                isDispose = true;
            }
        }

        /// <summary>
        /// Public entry of the dispose pattern; it always passes true to mean managed resources may
        /// be released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
