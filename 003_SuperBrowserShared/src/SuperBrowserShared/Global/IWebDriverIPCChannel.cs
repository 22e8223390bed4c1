using System;

namespace SuperBrowserShared.Global
{
    /// <summary>
    /// A web-driver command channel: Init takes the port (args[0]) and the handler of each command line.
    /// </summary>
    interface IWebDriverIPCChannel
    {
        void Init(string[] args, Action<IWebDriverIPCClient, string> callback);

        void Run();
    }
}
