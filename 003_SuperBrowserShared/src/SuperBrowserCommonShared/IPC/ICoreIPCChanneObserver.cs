namespace SuperBrowserCommonShared.IPC
{
    /// <summary>
    /// IPC 信道观察者
    /// </summary>
    public interface ICoreIPCChanneObserver
    {
        void OnIPCMsg(string tag, DataStream dataStream);
    }
}
