/*
 * Opens a TCP-style socket to a fixed ip and port, then exchanges JSON-RPC 2.0 requests and
 * replies over it. Content must succeed before Call, because CallServer sends on the socket field
 * without checking it. Content retries ConnectTarget, whose callback reports null on success or
 * the exception on failure, and it blocks the caller until connected or out of attempts. Each Call
 * takes the next message_id, sends one request and reads until the reply parses as a JSON object.
 * Dispose closes the socket and clears it, so IsConnected is false afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SuperBrowserCommonShared.Helpers
{
    public partial class JsonRpcCallHelper : IDisposable
    {

        /// <summary>
        /// Stays null until a connection is set up, and Dispose sets it back to null; IsConnected
        /// is false while it is null.
        /// </summary>
        private Socket socket;

        private string ip;
        private int port;
        /// <summary>
        /// Goes up by one before each request, so the first request carries id 1.
        /// </summary>
        private int message_id;
        public JsonRpcCallHelper(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        /// <summary>
        /// The attempt loop runs on a separate task, and the caller is blocked on it with Wait.
        /// Each attempt waits at most 3000 ms for the callback to pulse ctl. A SocketException
        /// sleeps 300 ms before the pulse and leads to another attempt, and the last failure is
        /// kept in res_exp.
        /// </summary>
        public void Content()
        {
            if (this.IsConnected)
            {
                return;
            }
            Exception res_exp = new Exception();
            var ctl = new object();
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                int count = 0;
                bool suc = false;
                // count runs from 0 to 20 inclusive, which allows up to 21 attempts.
                while (count <= 20)
                {
                    ConnectTarget(ip, port, (exp) =>
                    {
                        if (exp == null)
                        {
                            lock (ctl)
                            {
                                suc = true;
                                Monitor.PulseAll(ctl);
                            }
                        }
                        else
                        {
                            Console.WriteLine("create jsonrpc fail {0} {1}", exp.GetType().Name, exp.Message);
                            res_exp = exp;
                            if (exp is SocketException)
                            {
                                Thread.Sleep(300);
                            }
                            else
                            {
                                throw exp;
                            }
                            lock (ctl)
                            {
                                Monitor.PulseAll(ctl);
                            }
                        }
                    });
                    lock (ctl)
                    {
                        Monitor.Wait(ctl, 3000);
                    }
                    if (suc)
                    {
                        break;
                    }
                    count += 1;
                }
            }).Wait();
            // If the retries end without a connection, the last recorded failure is thrown. When
            // no failure was recorded, this is the plain Exception created above.
            if (!this.IsConnected)
            {
                throw res_exp;
            }
        }

        public bool IsConnected { get { return this.socket != null && this.socket.Connected; } }

        // 执行与资源关联的应用程序定义的任务，释放或重置非托管资源。
        public void Dispose()
        {
            try
            {
                if (this.socket != null)
                {
                    this.socket.Close();
                    this.socket = null;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A null parms becomes an empty object. For example, Call("m", "v") as the first call
        /// sends {"jsonrpc":"2.0","method":"m","id":1,"params":{"parameter":"v"}} as UTF-8 with no
        /// delimiter.
        /// </summary>
        private JObject CallServer(string func, object parms)
        {
            if (parms == null)
            {
                parms = new JObject();
            }
            this.message_id += 1;
            string jsonStr = JsonConvert.SerializeObject(new
            {
                jsonrpc = "2.0",
                method = func,
                id = this.message_id,
                @params = parms
            });
            byte[] bd = Encoding.UTF8.GetBytes(jsonStr);
            this.socket.Send(bd);
            // The reply is read in chunks of at most 1024000 bytes until the bytes received so
            // far parse as one complete JSON object.
            byte[] buffer = new byte[1024000];
            using (var received = new System.IO.MemoryStream())
            {
                while (true)
                {
                    int count = this.socket.Receive(buffer);
                    received.Write(buffer, 0, count);
                    byte[] res = received.ToArray();
                    string ret = Encoding.UTF8.GetString(res);
                    try
                    {
                        return JObject.Parse(ret);
                    }
                    catch (JsonReaderException)
                    {
                        // A zero-byte Receive means no more data will come, so an unparsable
                        // buffer at that point is rethrown instead of looping forever.
                        if (count == 0)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        public JObject Call(string func, string parm)
        {
            return this.CallServer(func, new
            {
                parameter = parm
            });
        }

        public JObject Call(string func, JObject parms)
        {
            return this.CallServer(func, parms);
        }
    }
}
