using System;
using System.IO;
using SuperBrowserShared.Model;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class AutoClearDataModelTests
    {
        [Fact]
        public void OverTheLimitTheCleanUpRemovesOnlyWhatItsRulesSay()
        {
            string root = Path.Combine(Path.GetTempPath(), "ac23_" + Guid.NewGuid().ToString("N"));
            void Make(string path, int size = 10, string text = null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
                if (text != null) File.WriteAllText(Path.Combine(root, path), text);
                else File.WriteAllBytes(Path.Combine(root, path), new byte[size]);
            }
            Make("loose.tmp");
            Make("cache_temp1/a.bin");
            Make("junk/b.bin");
            Make("download/c.bin");
            Make("profile_1/Default/big.bin", 2 * 1024 * 1024);
            Make("profile_old/browser.key", text: "90.0");
            Make("profile_new/browser.key", text: "120.0");
            AppSettings.Settings.BrowserCachePath = root;
            AppSettings.Settings.MaxCacheUseSize = 1;
            AppSettings.Settings.MaxCacheSize = 1;
            AppSettings.Settings.AutoClearDay = 0;

            AutoClearDataModel.AutoClearBrowserUserDataOnce();

            Assert.False(File.Exists(Path.Combine(root, "loose.tmp")));
            Assert.False(Directory.Exists(Path.Combine(root, "cache_temp1")));
            Assert.False(Directory.Exists(Path.Combine(root, "junk")));
            Assert.False(Directory.Exists(Path.Combine(root, "profile_old")));
            Assert.True(File.Exists(Path.Combine(root, "download/c.bin")));
            Assert.True(File.Exists(Path.Combine(root, "profile_1/Default/big.bin")));
            Assert.True(File.Exists(Path.Combine(root, "profile_new/browser.key")));
            // still over the limit after the pass: the limit is raised to 1.2 times what is left
            Assert.Equal(2, AppSettings.Settings.MaxCacheUseSize);
        }
    }
}
