using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// 按名字的进程间信号通道：设了回调的一方在管道 "IPCWorker.名字" 上收消息（一行一条 JSON），
    /// 另一方（本进程或别的进程）连上去发送；没人接收时消息丢弃
    /// </summary>
    public class IPCWorker
    {
        /// <summary>
        /// One worker per name in this process, so every caller of a name shares its callback and
        /// listening state.
        /// </summary>
        private static readonly Dictionary<string, IPCWorker> sWorkers = new Dictionary<string, IPCWorker>();

        private readonly string pipeName;
        private Action<JObject> callback;
        private bool listening;

        private IPCWorker(string name)
        {
            // The sender and the receiver must pass the same name to reach the same pipe.
            this.pipeName = "IPCWorker." + name;
        }

        public static IPCWorker GetIPCWorkerByName(string name)
        {
            lock (sWorkers)
            {
                if (!sWorkers.TryGetValue(name, out var worker))
                {
                    sWorkers[name] = worker = new IPCWorker(name);
                }
                return worker;
            }
        }

        public void SetChannelCallback(Action<JObject> callback)
        {
            // Only the first call starts the listen loop; later calls just swap the callback.
            lock (this)
            {
                this.callback = callback;
                if (this.listening)
                {
                    return;
                }
                this.listening = true;
            }
            // listening is never reset and Listen never returns, so the loop lasts for the life of
            // the process.
            TaskHelpers.RunLong(this.Listen);
        }

        private void Listen()
        {
            while (true)
            {
                try
                {
                    // A new server instance for each connection; each connection carries one
                    // message, then the pipe is disposed.
                    using (var server = new NamedPipeServerStream(this.pipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances))
                    {
                        server.WaitForConnection();
                        // Only the first line is read; anything more sent on the same connection
                        // is dropped.
                        string line = new StreamReader(server, Encoding.UTF8).ReadLine();
                        if (!string.IsNullOrEmpty(line))
                        {
                            // A line that isn't a JSON object throws, is logged below, and the
                            // loop carries on.
                            this.callback?.Invoke(JObject.Parse(line));
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.Log(this.pipeName);
                }
            }
        }

        public void SendChannelMsg(JObject data)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", this.pipeName, PipeDirection.Out))
                {
                    // Waits up to 1000 ms for a listener; if none appears, the TimeoutException is
                    // swallowed and the message is lost.
                    client.Connect(1000);
                    // UTF8Encoding(false) writes no BOM, so the line starts directly with the
                    // JSON.
                    var writer = new StreamWriter(client, new UTF8Encoding(false));
                    // Formatting.None keeps the JSON on one line, which is how the receiver
                    // separates messages.
                    writer.WriteLine(data.ToString(Formatting.None));
                    writer.Flush();
                }
            }
            catch (TimeoutException)
            {
            }
        }
    }
}
