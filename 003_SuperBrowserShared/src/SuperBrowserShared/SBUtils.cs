using System.IO;

namespace SuperBrowserShared
{
    public static class SBUtils
    {
        /// <summary>Copies the folder's files and subfolders into target, which is made when missing.</summary>
        public static void copyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(source))
                copyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
        }
    }
}
