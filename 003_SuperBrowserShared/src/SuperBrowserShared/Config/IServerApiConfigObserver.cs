namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Hears that the chosen net line changed (ServerApiConfig.SetSelectNetLineKey), and that the net
    /// lines' or the SIP lines' speed tests are done.
    /// </summary>
    public interface IServerApiConfigObserver
    {
        void OnNotifyNetLineKeyChange(string key);

        void OnNetLineInfoChange();

        void OnSipLineInfoChange();
    }
}
