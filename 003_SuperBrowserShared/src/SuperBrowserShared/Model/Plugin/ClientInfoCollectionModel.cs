namespace SuperBrowserShared.Model.Plugin
{
    // 客户端信息：插件更新请求所带的 id 和版本
    public class ClientInfoCollectionModel
    {
        public static readonly ClientInfoCollectionModel Instance = new ClientInfoCollectionModel();

        public string ClientId => ClientModel.ClientId;

        /// <summary>
        /// This is the version of the assembly that holds this class, not of the running program.
        /// </summary>
        public string ClientVersion => typeof(ClientInfoCollectionModel).Assembly.GetName().Version.ToString();
    }
}
