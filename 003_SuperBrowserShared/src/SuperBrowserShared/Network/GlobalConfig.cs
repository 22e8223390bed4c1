namespace SuperBrowserShared.Network
{
    public class GlobalConfig
    {
        public static GlobalConfig Current { get; } = new GlobalConfig();

        public string ServerAPIDomainName => Global.ServiceUrl(Config.ServerApiConfig.SERVICE_QUAVITIX);
    }
}
