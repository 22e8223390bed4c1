using System.IO;
using Vanara.PInvoke;
using static Vanara.PInvoke.Kernel32;

namespace VirtualFile.Windows.Placeholder
{
    internal static class SafeHandleExtensions
    {
        /// <summary>
        /// A read handle on the file or folder, as the placeholder calls take it.
        /// </summary>
        internal static SafeHFILE GetSafeHandle(this string path)
        {
            return CreateFile(path,
                Kernel32.FileAccess.GENERIC_READ,
                FileShare.ReadWrite | FileShare.Delete,
                null,
                FileMode.Open,
                FileFlagsAndAttributes.FILE_FLAG_BACKUP_SEMANTICS,
                default);
        }
    }
}
