using System;
using System.IO;
using SuperBrowserShared.Model;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class DownloadTaskTests
    {
        [Fact]
        public void SlicesAreSavedAndLoadedWithTheirProgress()
        {
            var slices = new SlicesManage { filelen = 1000 };
            slices.AddSlice(0, 499).seek = 250;
            slices.AddSlice(500, 999).seek = 750;
            Assert.Equal(50, slices.GetProcess());
            string path = Path.Combine(Path.GetTempPath(), "dl23_" + Guid.NewGuid().ToString("N") + ".json");
            slices.Save(path);

            var loaded = new SlicesManage();
            loaded.Load(path);
            Assert.Equal(2, loaded.slices.Count);
            Assert.Equal(750, loaded.slices[1].seek);
            Assert.Equal(50, loaded.GetProcess());
        }
    }
}
