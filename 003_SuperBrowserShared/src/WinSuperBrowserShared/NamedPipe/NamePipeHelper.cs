using SuperBrowserShared;
using SuperBrowserShared.Native;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Management;

namespace WinSuperBrowserShared.NamedPipe
{
    public class NamePipeHelper : INamePipe, IDisposable
    {
        public static readonly string TAG;

        PipeStream namedPipe;
        string pipeNameString;

        PipeType type;

        public bool IsConnected { get => true; }

        public NamePipeHelper() { }
        private enum PipeType
        {
            Server,
            Client
        }

        // 构造函数 参数表示是来自服务端还是客户端
        NamePipeHelper(PipeStream namedPipe = null, string pipeNameString = null, PipeType type = PipeType.Client)
        {
        }
        //////////////////////////Lisen///////////////////////////
        // 委托
        Action<string> action;
        object lockobject = new object();
        public void Lisen(Action<string> action)
        {
        }
        readonly int bufferLen = 0xffff;
        byte[] bufferAsync;
        void RecvAsync()
        {
        }
        private void OnReadCompleted(IAsyncResult ar)
        {
        }
        byte[] buffer;
        void SendToAction(byte[] bytes, int index, int len)
        {
        }

        void SendToAction(string recv)
        {
        }
        //////////////////////////Send///////////////////////////
        public string Recv()
        {
            return null;
        }

        public void Send(string data)
        {
        }
        //////////////////////////Start///////////////////////////
        public INamePipe StartClient(string name, int timeout = 3000)
        {
            return null;
        }

        public void StartServer(string name, Action<INamePipe> contented, int type = 1, int limit = int.MaxValue) 
        {
        }

        private void ServerLisenLoop(string name, Action<INamePipe> contented, int type, int limit)
        {
        }

        public void StopServer(string name) 
        {
            // A name that was never started, or is already stopped, does nothing.
            if (false == serverClientDic.ContainsKey(name))
                return;
            var list = serverClientDic[name];
            // The count is taken before the loop because the loop empties the list, and the log
            // line reports how many clients were closed.
            var kz = list.Count;
            while (list.Count > 0) 
            {
                // Each stream is taken off the list before closing, so a stream that fails to
                // close is not visited again.
                var item = list[0];
                list.RemoveAt(0);
                item.Close();
                try 
                {
                    // Errors from Dispose are swallowed so the remaining streams still get closed.
                    item.Dispose();
                }
                catch (Exception)
                {
                }
            }
            // The dictionary entry stays in place, now with an empty list; only the name is
            // dropped from serverList.
            serverList.Remove(name);
            LogUtils.D<NamePipeHelper>($"name: {name}, emd client count: {kz}.");
        }
        //////////////////////////////PipeStream/////////////////////////////////
        /// <summary>
        /// create NamedPipeServerStream
        /// </summary>
        public static NamedPipeServerStream CreatePipe(string pipename, PipeTransmissionMode mode = PipeTransmissionMode.Message, PipeOptions options = PipeOptions.None)
        {
            // MaxAllowedServerInstances lets any number of server instances share one pipe name,
            // so each client can get its own stream. Both the input and output buffers are 1024
            // bytes.
            NamedPipeServerStream namedPipe = new NamedPipeServerStream(pipename, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, mode, options, 1024, 1024);
            return namedPipe;
        }

        ////////////////////////////Dispose////////////////////////////
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
        }
        public bool CheckCertSign(string[] signs = null) 
        {
            return true;
        }

        /// <summary>
        /// These are static, so every NamePipeHelper instance shares the same name-to-streams map
        /// and list of server names.
        /// </summary>
        static Dictionary<string, List<NamedPipeServerStream>> serverClientDic = new Dictionary<string, List<NamedPipeServerStream>>();
        static List<string> serverList = new List<string>();
        static NamePipeHelper() 
        {
            TAG = "NamePipeHelper";
        }
    }
}
