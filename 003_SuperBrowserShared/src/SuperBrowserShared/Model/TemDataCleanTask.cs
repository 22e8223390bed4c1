using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class TemDataCleanTask
    {
        /// <summary>
        /// Deletes each listed cache path (file or folder) of a closed browser.
        /// </summary>
        public static void CleanTempCacheSync(List<string> paths, bool ignoreError)
        {
            // Null and empty entries are skipped.
            foreach (string path in paths.Where(it => !string.IsNullOrEmpty(it)))
            {
                // With ignoreError set, a failed delete is passed over and the loop goes on;
                // otherwise the first failure ends the loop and reaches the caller.
                try
                {
                    // Anything that is not an existing file is handed to DirectoryHelper as a
                    // folder.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    else
                    {
                        DirectoryHelper.DeleteDirectory(path);
                    }
                }
                catch (Exception) when (ignoreError)
                {
                }
            }
        }
    }
}
