using System;
using System.IO;
using SuperBrowser.Helper;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class SysInfoHelperTests
    {
        // The machine code is an MD5 of this machine's identity, computed the same each time and kept.
        [Fact]
        public void MachineCode_IsStableFromCallToCall()
        {
            var code = new SysInfoHelper().GetMachineCode();
            // 32 uppercase hex digits: the MD5 written out.
            Assert.Matches("^[0-9A-F]{32}$", code);
            // A second instance gives the same code, so it depends on nothing held per instance.
            Assert.Equal(code, new SysInfoHelper().GetMachineCode());
            Assert.Equal(new SysInfoHelper().GetMachineCodeTaskNew(), new SysInfoHelper().GetMachineCodeTaskNew());
        }

        [Fact]
        public void Shortcut_PointsAtTheProgram()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                // The shortcut is an App.url file whose URL line is a file URL to the target.
                new SysInfoHelper().CreatShortcut(dir, "App", "/opt/app/app.exe", "the app");
                Assert.Contains("URL=file:///opt/app/app.exe", File.ReadAllText(Path.Combine(dir, "App.url")));
            }
            finally
            {
                // The recursive delete removes the shortcut file with the folder, even when an
                // assert failed.
                Directory.Delete(dir, true);
            }
        }
    }
}
