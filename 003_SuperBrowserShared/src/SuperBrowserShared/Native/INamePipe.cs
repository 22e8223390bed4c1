using System;

namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 命名管道接口 (implemented by WinSuperBrowserShared.NamedPipe.NamePipeHelper)
    /// </summary>
    public interface INamePipe
    {
        bool IsConnected { get; }

        void Lisen(Action<string> action);

        string Recv();

        void Send(string data);

        INamePipe StartClient(string name, int timeout = 3000);

        void StartServer(string name, Action<INamePipe> contented, int type = 1, int limit = int.MaxValue);

        void StopServer(string name);

        bool CheckCertSign(string[] signs = null);

        /// <summary>
        /// This pipe becomes a client of the server pipe name (not connected when it isn't there).
        /// </summary>
        void Connect(string name);

        /// <summary>
        /// Send; false when the pipe is not connected or the write fails.
        /// </summary>
        bool SendData(string data);

        /// <summary>
        /// Recv; null when the pipe is not connected or closed.
        /// </summary>
        string ReceiveData();

        void Close();
    }
}
