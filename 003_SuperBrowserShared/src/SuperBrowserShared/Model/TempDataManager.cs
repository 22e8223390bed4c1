using System.IO;

namespace SuperBrowserShared.Model
{
    public static class TempDataManager
    {
        /// <summary>
        /// The product's workbench folder under the temp folder, created when missing.
        /// </summary>
        public static string SuperBrowserWorkbenchFolder(string productCode)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), productCode + "_workbench")).FullName;
        }
    }
}
