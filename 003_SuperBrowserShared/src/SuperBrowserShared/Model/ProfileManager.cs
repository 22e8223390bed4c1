using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public static class ProfileManager
    {
        /// <summary>The browser profiles' folders in the data cache (BROps.BrowserDataPath), made first when create is set.</summary>
        public static List<string> GetLocalProfiles(bool create)
        {
            if (create)
                Directory.CreateDirectory(BROps.BrowserDataPath);
            return Directory.Exists(BROps.BrowserDataPath) ? Directory.GetDirectories(BROps.BrowserDataPath).ToList() : new List<string>();
        }
    }
}
