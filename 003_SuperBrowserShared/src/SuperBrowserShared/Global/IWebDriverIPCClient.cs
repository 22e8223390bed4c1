namespace SuperBrowserShared.Global
{
    /// <summary>
    /// The peer a web-driver command came from; Send writes one reply line to it.
    /// </summary>
    interface IWebDriverIPCClient
    {
        bool IsConnected();

        void Send(string data);
    }
}
