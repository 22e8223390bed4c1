namespace SuperBrowserShared.Network
{
    public class DeviceInfoFetcher
    {
        /// <summary>
        /// One shared instance; every call returns the current BaseConfig.UUId.
        /// </summary>
        public static DeviceInfoFetcher Instance { get; } = new DeviceInfoFetcher();

        /// <summary>
        /// This device's identifier (BaseConfig.UUId).
        /// </summary>
        public string getDeviceId()
        {
            return BaseConfig.UUId;
        }
    }
}
