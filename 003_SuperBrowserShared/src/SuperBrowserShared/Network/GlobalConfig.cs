namespace SuperBrowserShared.Network
{
    public class GlobalConfig
    {
        public static GlobalConfig Current { get; } = new GlobalConfig();

        public string ServerAPIDomainName => Global.ServiceUrl(Config.ServerApiConfig.SERVICE_QUAVITIX);

        /// <summary>
        /// ERP environment: the login gave an ERP mode.
        /// </summary>
        public static bool isErpEnv() => !string.IsNullOrEmpty(Model.UserModel.ErpMode);
    }
}
