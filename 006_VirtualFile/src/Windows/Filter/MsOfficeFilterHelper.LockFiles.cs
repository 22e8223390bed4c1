using System;
using System.IO;

namespace VirtualFile.Windows.Filter
{
    internal partial class MsOfficeFilterHelper
    {
        /// <summary>
        /// True for an Office owner (lock) file, "~$" followed by the document name.
        /// </summary>
        internal static bool IsMsOfficeLockFile(string path)
        {
            return Path.GetFileName(path ?? string.Empty).StartsWith("~$", StringComparison.Ordinal);
        }

        /// <summary>
        /// True for an Office temporary file ("~" name ending ".tmp").
        /// </summary>
        internal static bool IsMsOfficeTempFile(string path)
        {
            var name = Path.GetFileName(path ?? string.Empty);
            return name.StartsWith("~", StringComparison.Ordinal) && name.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The owner (lock) file Office keeps beside an open document, when there is one; else the path itself.
        /// Word shortens long names: "~$" takes the place of the first two characters (Report.docx →
        /// ~$port.docx); Excel and PowerPoint put "~$" in front of the whole name.
        /// </summary>
        internal static string GetLockPathFromMsOfficePath(string path)
        {
            var folder = Path.GetDirectoryName(path) ?? string.Empty;
            var name = Path.GetFileName(path);
            var whole = Path.Combine(folder, "~$" + name);
            if (File.Exists(whole))
                return whole;
            var baseName = Path.GetFileNameWithoutExtension(name);
            if (baseName.Length > 7)
            {
                var shortened = Path.Combine(folder, "~$" + name.Substring(2));
                if (File.Exists(shortened))
                    return shortened;
            }
            return path;
        }
    }
}
