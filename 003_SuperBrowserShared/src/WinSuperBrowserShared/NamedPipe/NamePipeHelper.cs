/*
 * Sends UTF-8 strings over named pipes, ending each message with a '\0' byte, and is used both as
 * a factory instance and as a wrapper around one connected pipe. A static registry of server names
 * and accepted streams is shared by every instance. StartServer registers a name and runs a
 * background accept loop that wraps each client in a new helper and hands it to the callback.
 * StopServer closes the recorded streams and unregisters the name. Each wrapped pipe is read
 * either through Lisen's chained asynchronous reads or through blocking Recv.
 */
using SuperBrowserShared;
using SuperBrowserShared.Native;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using WinSuperBrowserShared.Util;

namespace WinSuperBrowserShared.NamedPipe
{
    public class NamePipeHelper : INamePipe, IDisposable
    {
        public static readonly string TAG;

        /// <summary>
        /// Stays null on an instance made with the public constructor until Connect succeeds;
        /// IsConnected checks for that.
        /// </summary>
        PipeStream namedPipe;
        string pipeNameString;

        PipeType type;

        public bool IsConnected { get => namedPipe != null && namedPipe.IsConnected; }

        /// <summary>
        /// Factory instance with no stream, used for StartClient, StartServer or Connect; SendData
        /// and ReceiveData stay inert until Connect gives it a stream.
        /// </summary>
        public NamePipeHelper() { }
        private enum PipeType
        {
            Server,
            Client
        }

        // 构造函数 参数表示是来自服务端还是客户端
        NamePipeHelper(PipeStream namedPipe = null, string pipeNameString = null, PipeType type = PipeType.Client)
        {
            this.namedPipe = namedPipe;
            this.pipeNameString = pipeNameString;
            this.type = type;
        }
        //////////////////////////Lisen///////////////////////////
        // 委托
        Action<string> action;
        /// <summary>
        /// Serializes callback invocations for this instance.
        /// </summary>
        object lockobject = new object();
        public void Lisen(Action<string> action)
        {
            // Stored before the first read starts, so the first completion already sees the
            // callback.
            this.action = action;
            RecvAsync();
        }
        /// <summary>
        /// 65535 bytes per asynchronous read.
        /// </summary>
        readonly int bufferLen = 0xffff;
        byte[] bufferAsync;
        void RecvAsync()
        {
            bufferAsync = new byte[bufferLen];
            namedPipe.BeginRead(bufferAsync, 0, bufferLen, OnReadCompleted, null);
        }
        private void OnReadCompleted(IAsyncResult ar)
        {
            try
            {
                // 0 bytes: the other side has closed the pipe, listening ends.
                int len = namedPipe.EndRead(ar);
                if (len <= 0)
                    return;
                SendToAction(bufferAsync, 0, len);
                // Re-armed only after the bytes are handed on, so reads stay sequential and
                // leftover bytes keep their order.
                RecvAsync();
            }
            catch (Exception e)
            {
                // Any exception, such as the stream being disposed by StopServer, ends the loop
                // because no new read is started.
                LogUtils.D<NamePipeHelper>($"name: {pipeNameString}, lisen end: {e.Message}");
            }
        }
        byte[] buffer;
        // Byte mode (Mono has no message mode): each message ends with '\0', and one read may hold
        // several messages or part of one; the rest waits in buffer.
        void SendToAction(byte[] bytes, int index, int len)
        {
            // Example: buffer holds "ab", a read brings "c\0d"; all becomes "abc\0d", i=3 delivers
            // "abc", start becomes 4, and "d" is kept for the next read.
            var all = (buffer ?? new byte[0]).Concat(bytes.Skip(index).Take(len)).ToArray();
            int start = 0;
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != 0)
                    continue;
                // Two zero bytes in a row deliver an empty string.
                SendToAction(Encoding.UTF8.GetString(all, start, i - start));
                start = i + 1;
            }
            buffer = all.Skip(start).ToArray();
        }

        void SendToAction(string recv)
        {
            lock (lockobject)
            {
                // Does nothing if Lisen was never called.
                action?.Invoke(recv);
            }
        }
        //////////////////////////Send///////////////////////////
        /// <summary>
        /// Waits for the next message; null once the pipe is closed.
        /// </summary>
        public string Recv()
        {
            var bytes = new List<byte>();
            int b;
            // Reads one byte at a time; both the 0 terminator and -1 (end of stream) stop the
            // loop.
            while ((b = namedPipe.ReadByte()) > 0)
                bytes.Add((byte)b);
            // Bytes read before the stream ended are still returned, so "hi" with no terminator
            // gives "hi"; null only when nothing was read.
            return b < 0 && bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
        }

        public void Send(string data)
        {
            // A '\0' inside data would split it into two messages on the receiving side.
            var bytes = Encoding.UTF8.GetBytes(data + "\0");
            // Locking the stream keeps concurrent Send calls from interleaving their bytes.
            lock (namedPipe)
            {
                namedPipe.Write(bytes, 0, bytes.Length);
                namedPipe.Flush();
            }
        }
        //////////////////////////Start///////////////////////////
        /// <summary>
        /// Connects to the server pipe name; null when it isn't there within timeout ms.
        /// </summary>
        public INamePipe StartClient(string name, int timeout = 3000)
        {
            // "." is the local machine; the Asynchronous option lets Lisen use BeginRead on this
            // stream.
            var client = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                client.Connect(timeout);
            }
            catch (Exception e)
            {
                client.Dispose();
                LogUtils.D<NamePipeHelper>($"name: {name}, connect failed: {e.Message}");
                return null;
            }
            return new NamePipeHelper(client, name, PipeType.Client);
        }

        /// <summary>
        /// Listens on name on its own thread and hands each client to contented, for up to limit
        /// clients or until StopServer(name).
        /// </summary>
        public void StartServer(string name, Action<INamePipe> contented, int type = 1, int limit = int.MaxValue) 
        {
            lock (serverList)
            {
                serverList.Add(name);
                // Starting the same name again replaces its client list and adds a second entry to
                // serverList.
                serverClientDic[name] = new List<NamedPipeServerStream>();
            }
            // Background thread, so a waiting accept loop does not keep the process alive.
            new Thread(() => ServerLisenLoop(name, contented, type, limit)) { IsBackground = true }.Start();
        }

        private void ServerLisenLoop(string name, Action<INamePipe> contented, int type, int limit)
        {
            for (int i = 0; i < limit && serverList.Contains(name); i++)
            {
                // MaxAllowedServerInstances lets a new instance wait while earlier clients stay
                // connected; Byte mode matches the '\0' framing.
                var pipe = CreatePipe(name, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                // Blocks until a client arrives; StopServer does not wake it, so the next check
                // only catches the removal once a client connects.
                pipe.WaitForConnection();
                if (!serverList.Contains(name))
                {
                    pipe.Dispose();
                    return;
                }
                // Recorded so StopServer can close it.
                serverClientDic[name].Add(pipe);
                contented(new NamePipeHelper(pipe, name, PipeType.Server));
            }
        }

        public void StopServer(string name) 
        {
            if (false == serverClientDic.ContainsKey(name))
                return;
            var list = serverClientDic[name];
            var kz = list.Count;
            while (list.Count > 0) 
            {
                var item = list[0];
                list.RemoveAt(0);
                // Close and then Dispose, with any Dispose exception ignored.
                item.Close();
                try 
                {
                    item.Dispose();
                }
                catch (Exception)
                {
                }
            }
            // Removes one entry for the name; the empty client list stays in the dictionary.
            serverList.Remove(name);
            LogUtils.D<NamePipeHelper>($"name: {name}, emd client count: {kz}.");
        }
        //////////////////////////////PipeStream/////////////////////////////////
        /// <summary>
        /// create NamedPipeServerStream
        /// </summary>
        public static NamedPipeServerStream CreatePipe(string pipename, PipeTransmissionMode mode = PipeTransmissionMode.Message, PipeOptions options = PipeOptions.None)
        {
            // In and out buffers are 1024 bytes each; Message mode is the default here, but the
            // accept loop asks for Byte.
            NamedPipeServerStream namedPipe = new NamedPipeServerStream(pipename, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, mode, options, 1024, 1024);
            return namedPipe;
        }

        ////////////////////////////Dispose////////////////////////////
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Only this stream is released; the static registry is untouched.
            namedPipe?.Dispose();
        }
        public void Connect(string name)
        {
            // If connecting fails, namedPipe becomes null and IsConnected reports false; the
            // temporary helper's stream is taken over here.
            namedPipe = (StartClient(name) as NamePipeHelper)?.namedPipe;
            pipeNameString = name;
        }

        /// <summary>
        /// An IOException gives false instead of throwing; other exceptions still propagate.
        /// </summary>
        public bool SendData(string data)
        {
            if (!IsConnected)
                return false;
            try
            {
                Send(data);
                return true;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        public string ReceiveData()
        {
            // Blocks until a full message or the end of the stream.
            return IsConnected ? Recv() : null;
        }

        public void Close()
        {
            Dispose();
        }

        public bool CheckCertSign(string[] signs = null) 
        {
            return true;
        }

        /// <summary>
        /// Keyed by pipe name and shared across all instances.
        /// </summary>
        static Dictionary<string, List<NamedPipeServerStream>> serverClientDic = new Dictionary<string, List<NamedPipeServerStream>>();
        static List<string> serverList = new List<string>();
        static NamePipeHelper() 
        {
            TAG = "NamePipeHelper";
        }
    }
}
