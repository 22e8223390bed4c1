using System;
using System.IO;
using Microsoft.Win32;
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
            Assert.Matches("^[0-9A-F]{32}$", code);
            Assert.Equal(code, new SysInfoHelper().GetMachineCode());
            Assert.Equal(new SysInfoHelper().GetMachineCodeTaskNew(), new SysInfoHelper().GetMachineCodeTaskNew());
            Assert.All(SysInfoHelper.GetMacList(), m => Assert.Matches("^([0-9A-F]{2}-){5}[0-9A-F]{2}$", m));
        }

        [Fact]
        public void AutoStart_IsWrittenAndRemoved()
        {
            var helper = new SysInfoHelper();
            Assert.True(helper.SetAutoStart(1));
            Assert.Equal(1, helper.GetAutoStart());
            Assert.True(helper.SetAutoStart(0));
            Assert.Equal(0, helper.GetAutoStart());
        }

        [Fact]
        public void DefaultBrowser_IsSetForThisProgram()
        {
            var helper = new SysInfoHelper();
            try
            {
                helper.SetDefaultBrowser();
                Assert.True(helper.IsDefaultBrowser());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\http", false);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\https", false);
            }
        }

        [Fact]
        public void Shortcut_PointsAtTheProgram()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                new SysInfoHelper().CreatShortcut(dir, "App", "/opt/app/app.exe", "the app");
                Assert.Contains("URL=file:///opt/app/app.exe", File.ReadAllText(Path.Combine(dir, "App.url")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
