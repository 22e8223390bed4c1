using System;
using SuperBrowserShared.Network;

namespace SuperBrowserCommonShared.Utilities
{
    public static class DeviceInfo
    {
        public static class DeviceInfoHelper
        {
            private static readonly Lazy<string> model = new Lazy<string>(() => WinSuperBrowserShared.Model.WMIHelper.Instance.GetBoardType());

            /// <summary>The computer's model (the board type WMI reports; "" where WMI is missing).</summary>
            public static string ComputerModelEnName => model.Value;
        }

        /// <summary>
        /// This machine's id (the device id, BaseConfig.UUId).
        /// </summary>
        public static string GetMachineId()
        {
            return DeviceInfoFetcher.Instance.getDeviceId();
        }
    }
}
