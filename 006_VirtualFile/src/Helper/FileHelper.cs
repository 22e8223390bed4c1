/*
 * Wraps System.IO checks for classifying, sizing, describing and deleting paths. It also declares
 * cdecl entry points of a native library that register, unregister and query a storage directory
 * and set item properties. The classifying helpers test for a file first and treat everything else
 * as a folder, so a missing path reads as a folder. Size and GetAttString produce short display
 * strings, and Size hands the byte count to FormatBytes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using VirtualFile.Extensions;
using VirtualFile.Interface;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.FileSystem;

namespace VirtualFile.Helper
{
    public static class FileHelper
    {

        public static bool IsFile(string path)
        {
            return File.Exists(path);
        }

        public static bool IsFolder(string path)
        {
            return Directory.Exists(path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        public static void Delete(string path)
        {
            // Folders are removed recursively with all their contents. Any other path, including a
            // missing one, goes to File.Delete.
            if (IsFolder(path))
            {
                Directory.Delete(path, true);
            }
            else
            {
                File.Delete(path);
            }
        }

        public static FileSystemItemType GetItemType(string path)
        {
            if (IsFile(path))
            {
                var attributes = File.GetAttributes(path);
                // A file with the reparse-point attribute is reported as a symbolic link, whatever
                // kind of reparse point it is.
                if (attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    return FileSystemItemType.SymbolicLinkFile;
                }
                else
                {
                    return FileSystemItemType.File;
                }
            }
            else
            {
                // Reached for directories and also for paths that do not exist at all.
                return FileSystemItemType.Folder;
            }
        }

        public static FileSystemInfo GetFileSystemItem(string path)
        {
            if (Directory.Exists(path))
                return new DirectoryInfo(path);

            if (File.Exists(path))
                return new FileInfo(path);

            // Null when the path is neither an existing directory nor an existing file.
            // Directories are checked first.
            return null;
        }

        /// <summary>
        /// Returns true when no file exists at the path and logs an error through the optional
        /// logger. An existing directory also counts as missing, because only File.Exists is
        /// checked.
        /// </summary>
        public static bool isFileAndNotExisit(string path, ILogger log = null
         , IOperationContext context = null)
        {
            if (!File.Exists(path))
            {
                log?.LogError($"{path} not fould.", null, null, null, context);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same classification as GetItemType: reparse-point files map to SymbolicLinkFile, other
        /// files to File, and everything else, missing paths included, to Folder.
        /// </summary>
        public static FileSystemItemType GetFileType(string path)
        {
            try
            {
                if (IsFile(path))
                {
                    var attributes = File.GetAttributes(path);
                    if (attributes.HasFlag(FileAttributes.ReparsePoint))
                    {
                        return FileSystemItemType.SymbolicLinkFile;
                    }
                    else
                    {
                        return FileSystemItemType.File;
                    }
                }

                return FileSystemItemType.Folder;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds a three-character read-only/hidden/system flag string. For example, a read-only
        /// hidden file that is not a system file gives "RH-".
        /// </summary>
        public static string GetAttString(string path)
        {
            try
            {
                var attributes = File.GetAttributes(path);
                char c_readonly;
                char c_hidden;
                char c_system;
                if (attributes.HasFlag(FileAttributes.ReadOnly))
                {
                    c_readonly = 'R';
                }
                else
                {
                    c_readonly = '-';
                }

                if (attributes.HasFlag(FileAttributes.Hidden))
                {
                    c_hidden = 'H';
                }
                else
                {
                    c_hidden = '-';
                }

                if (attributes.HasFlag(FileAttributes.System))
                {
                    c_system = 'S';
                }
                else
                {
                    c_system = '-';
                }

                return string.Concat(c_readonly, c_hidden, c_system);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static string Size(string path)
        {
            if (IsFile(path))
            {
                try
                {
                    return FormatBytes(new FileInfo(path).Length);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            // Directories and missing paths give an empty string instead of a size.
            return "";
        }


        /// <summary>
        /// Picks the first unit whose upper threshold the length is below, then rounds to a whole
        /// number with Math.Round's default to-even rounding. So 1536 bytes gives "2KB", and 2560
        /// also gives "2KB". 1048575 gives "1024KB" because it is still below the 1MB threshold.
        /// </summary>
        public static string FormatBytes(long length)
        {
            try
            {
                // Negative lengths come back as the bare number without a unit.
                if (length < 0)
                    return length.ToString();

                if (length < 1024)
                    return string.Concat(length, "B");

                if (length < 1024 * 1024)
                    return string.Concat(Math.Round(length / 1024.0, 0), "KB");

                if (length < 1024 * 1024 * 1024)
                    return string.Concat(Math.Round(length / (1024 * 1024.0), 0), "MB");

                // The long literal keeps this threshold from overflowing int. The earlier products
                // fit within int.
                if (length < 1024L * 1024 * 1024 * 1024)
                    return string.Concat(Math.Round(length / (1024 * 1024 * 1024.0), 0), "GB");

                // Lengths of 1024 GB or more are expressed in TB however large they are.
                return string.Concat(Math.Round(length / (1024.0 * 1024 * 1024 * 1024), 0), "TB");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

    /// <summary>
    /// P/Invoke declarations for a native library. Strings cross as null-terminated UTF-16
    /// pointers, and every call uses the cdecl convention.
    /// </summary>
    public class melronexRegDll
    {
        /// <summary>
        /// This layout must match the native definition field for field, in this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ItemProperty
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string Value;
            [MarshalAs(UnmanagedType.LPWStr)] public string IconResource;
            public int Id;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct Resource
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string name;
            public int id;
        }

        [DllImport("melronexReg.dll", EntryPoint = "IsRegister", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsRegister([MarshalAs(UnmanagedType.LPWStr)] string storageDir);

        /// <summary>
        /// The resources array is passed with a separate element count. Callers without resources
        /// pass null and 0.
        /// </summary>
        [DllImport("melronexReg.dll", EntryPoint = "Register", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Register([MarshalAs(UnmanagedType.LPWStr)] string syncRootId, [MarshalAs(UnmanagedType.LPWStr)] string displayName, [MarshalAs(UnmanagedType.LPWStr)] string storageDir
         , Resource[] resources = null, int resources_size = 0);

        [DllImport("melronexReg.dll", EntryPoint = "Unregister", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Unregister([MarshalAs(UnmanagedType.LPWStr)] string syncRootId);

        /// <summary>
        /// The property array and its length travel separately, so the size argument must match the
        /// number of elements in the array.
        /// </summary>
        [DllImport("melronexReg.dll", EntryPoint = "SetAsync", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAsync([MarshalAs(UnmanagedType.LPWStr)] string path, ItemProperty[] property = null, int property_size = 0);

    }
}
