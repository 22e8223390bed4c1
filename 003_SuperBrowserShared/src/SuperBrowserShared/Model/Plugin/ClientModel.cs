namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// The client whose plugin folder is in use (one folder per client under SuperPathDefine's root).
    /// </summary>
    public static class ClientModel
    {
        public static string ClientId { get; set; } = "default";
    }
}
