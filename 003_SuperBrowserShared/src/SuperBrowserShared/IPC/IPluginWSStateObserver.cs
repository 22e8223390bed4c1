namespace SuperBrowserShared.IPC
{
    //WS状态观察者
    public interface IPluginWSStateObserver
    {
        void OnClientConnect(Client client);
    }
}
