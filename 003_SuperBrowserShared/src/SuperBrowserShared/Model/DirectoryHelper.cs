using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Folder sizes, walks and deletes for the cache clean-up.
    /// </summary>
    public static class DirectoryHelper
    {
        public static long GetDirectoryLength(string path)
        {
            return Directory.Exists(path) ? new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(it => it.Length) : 0;
        }

        /// <summary>
        /// Deletes the oldest files (by last write) matching filtration until the folder holds at most maxSize GB.
        /// </summary>
        public static void ClearHistoryDirectory(string path, long maxSize, string filtration, Action<string, string> deleteAction)
        {
            List<FileInfo> files = new DirectoryInfo(path).EnumerateFiles(string.IsNullOrEmpty(filtration) ? "*" : filtration, SearchOption.AllDirectories).OrderBy(it => it.LastWriteTime).ToList();
            long size = files.Sum(it => it.Length);
            foreach (FileInfo file in files.TakeWhile(it => size > maxSize * 1024 * 1024 * 1024))
            {
                size -= file.Length;
                file.Delete();
                deleteAction?.Invoke(file.FullName, "delete");
            }
        }

        public static List<string> GetProfileList(string rootPath)
        {
            return Directory.Exists(rootPath) ? Directory.GetDirectories(rootPath).ToList() : new List<string>();
        }

        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public static void DeleteEntireDirectory(string path)
        {
            DeleteDirectory(path);
        }

        public static void RemoveReadOnlyFlag(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Calls visit for every file below the folder with its size.
        /// </summary>
        public static void EnumerateFileSystemInfos(DirectoryInfo directory, Func<FileInfo, long, bool> visit)
        {
            foreach (FileInfo file in directory.EnumerateFiles("*", SearchOption.AllDirectories).ToList())
            {
                visit(file, file.Length);
            }
        }

        public static void EnumerateFileSystemInfos(DirectoryInfo directory, Action<FileInfo, long> visit)
        {
            EnumerateFileSystemInfos(directory, (file, size) => { visit(file, size); return false; });
        }
    }
}
