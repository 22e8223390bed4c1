// Stand-in for the vendor's push server (WebSocketSharp, one loopback port): POST /login takes a push
// login ({operateid, ccompanyid, sign}) and issues a token for that user and company; WebSocket /push
// signs a connection in when its {"action":"sign","body":"{companyId,token,userId}"} names a token it
// issued to that user (else closes it), then hands it the messages queued for that user; later
// messages ({"action":"message"}) are kept in Received. Push(userId, message) (or POST /send
// {"userId","message"}) sends to the user's signed connections or queues it; Drop(userId) (POST
// /drop {"userId"}) closes them. Run: PushServer.exe PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace PushServer
{
    public class PushServer : IDisposable
    {
        public readonly string Url;

        /// <summary>Sign-ins accepted, by user id, in order.</summary>
        public readonly List<string> SignIns = new List<string>();

        /// <summary>Messages the clients sent after signing in.</summary>
        public readonly List<JObject> Received = new List<JObject>();

        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> signed = new Dictionary<string, string>();
        private readonly Dictionary<string, Queue<string>> queued = new Dictionary<string, Queue<string>>();
        private readonly HttpServer server;

        public PushServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            server = new HttpServer(IPAddress.Loopback, port);
            server.Log.Level = LogLevel.Fatal;
            server.OnPost += (sender, e) => Post(e.Request.Url.AbsolutePath, new StreamReader(e.Request.InputStream).ReadToEnd(), e.Response);
            server.AddWebSocketService("/push", () => new Connection(this));
            server.Start();
        }

        public static void Main(string[] args)
        {
            using (new PushServer(int.Parse(args[0])))
            {
                Console.WriteLine("listening on 127.0.0.1:" + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Post(string path, string body, WebSocketSharp.Net.HttpListenerResponse response)
        {
            JObject request = JObject.Parse(body), reply = new JObject { { "code", "SUCCESS" } };
            if (path == "/login" && request["operateid"] != null)
            {
                string token = Guid.NewGuid().ToString("N");
                lock (this)
                    tokens[token] = (string)request["operateid"];
                reply["data"] = new JObject { { "ws_handshake", new JObject { { "token", token }, { "userId", request["operateid"] }, { "companyId", request["ccompanyid"] } } } };
            }
            else if (path == "/send")
                Push((string)request["userId"], (JObject)request["message"]);
            else if (path == "/drop")
                Drop((string)request["userId"]);
            else
                reply["code"] = "FAIL";
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// Sends the message to the user's signed connections, or queues it until one signs in.
        /// </summary>
        public void Push(string userId, JObject message)
        {
            lock (this)
            {
                var ids = signed.Where(s => s.Value == userId).Select(s => s.Key).ToList();
                if (ids.Count == 0)
                {
                    if (!queued.ContainsKey(userId))
                        queued[userId] = new Queue<string>();
                    queued[userId].Enqueue(message.ToString());
                }
                foreach (string id in ids)
                    server.WebSocketServices["/push"].Sessions.SendTo(message.ToString(), id);
            }
        }

        public bool IsSignedIn(string userId)
        {
            lock (this)
                return signed.ContainsValue(userId);
        }

        /// <summary>
        /// Closes the user's signed connections (as a dropped network would).
        /// </summary>
        public void Drop(string userId)
        {
            List<string> ids;
            lock (this)
                ids = signed.Where(s => s.Value == userId).Select(s => s.Key).ToList();
            foreach (string id in ids)
                server.WebSocketServices["/push"].Sessions.CloseSession(id, CloseStatusCode.Away, "dropped");
        }

        /// <summary>
        /// The user signed in on this connection when the token is one issued to them.
        /// </summary>
        private bool Sign(string id, JObject sign, Action<string> send)
        {
            lock (this)
            {
                string userId = (string)sign["userId"];
                if (!tokens.TryGetValue((string)sign["token"] ?? "", out string owner) || owner != userId)
                    return false;
                signed[id] = userId;
                SignIns.Add(userId);
                if (queued.TryGetValue(userId, out Queue<string> messages))
                    while (messages.Count > 0)
                        send(messages.Dequeue());
                return true;
            }
        }

        public void Dispose()
        {
            server.Stop();
        }

        private class Connection : WebSocketBehavior
        {
            private readonly PushServer owner;

            public Connection(PushServer owner)
            {
                this.owner = owner;
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                JObject message = JObject.Parse(e.Data);
                JObject body = JObject.Parse((string)message["body"]);
                if ((string)message["action"] == "sign")
                {
                    if (!owner.Sign(ID, body, Send))
                        Sessions.CloseSession(ID, CloseStatusCode.PolicyViolation, "token not issued to this user");
                }
                else
                    lock (owner)
                        owner.Received.Add(body);
            }

            protected override void OnClose(CloseEventArgs e)
            {
                lock (owner)
                    owner.signed.Remove(ID);
            }
        }
    }
}
