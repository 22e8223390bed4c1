using System.IO;
using System.IO.Compression;

namespace class_library.Util
{
    public class ZipFileUtil
    {
        //解压到目录，覆盖已有文件
        public static void UnZipFile(string zipPath, string destDir)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(destDir, entry.FullName);
                    // An entry with an empty Name is a directory entry, so it is created as a
                    // folder, even when empty.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    // The parent folder is created for every file, because entries can come in any
                    // order.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // true overwrites files that already exist in destDir.
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
