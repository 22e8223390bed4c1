namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Hears that the chosen net line changed (ServerApiConfig.SetSelectNetLineKey).
    /// </summary>
    public interface IServerApiConfigObserver
    {
        void OnNotifyNetLineKeyChange(string key);
    }
}
