using System;
using System.IO;
using System.Linq;
using System.Net;
using WinSuperBrowserShared.Model;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class InventoryTests
    {
        // Memory (from /proc/meminfo under Mono), fixed drives and IPv4 addresses of this machine.
        [Fact]
        public void Inventory_ReadsThisMachine()
        {
            var wmi = WMIHelper.Instance;
            var memTotalKb = long.Parse(File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"))
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
            Assert.Equal(memTotalKb / 1024, wmi.GetPhysicalMemory());
            Assert.Contains(wmi.GetLogicalDrives(), d => d.DiskPath == "/" && d.DiskSize > 0);
            Assert.Contains(wmi.GetIpInfo(), i => i.Ip.Equals(IPAddress.Loopback) && i.Mask != null);
        }
    }
}
