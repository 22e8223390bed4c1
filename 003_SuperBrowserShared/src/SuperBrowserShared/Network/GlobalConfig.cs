namespace SuperBrowserShared.Network
{
    public class GlobalConfig
    {
        public static GlobalConfig Current { get; } = new GlobalConfig();

        public string ServerAPIDomainName => "";
    }
}
