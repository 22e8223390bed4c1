namespace SuperBrowserShared.Network
{
    /// <summary>
    /// A request's address with the user's app token and device id, handed to a decorator.
    /// </summary>
    public class TransferHttpsUrlEncipherRequest
    {
        public string Path;

        public string AppToken;

        public string DeviceId;

        public TransferHttpsUrlEncipherRequest(ref string path, string appToken, string deviceId)
        {
            Path = path;
            AppToken = appToken;
            DeviceId = deviceId;
        }
    }
}
