/*
 * Runs two loopback WebSocket servers: one for browser plugins, whose messages are AES-encrypted
 * with a key derived from the port, and one for remote and OpenAPI peers, which speak plain JSON.
 * Plugin sockets count as clients only once they send an "auth" message, which files them under
 * their clientKey. Remote sockets are tracked as soon as they open, keyed by their TCP source
 * port. Incoming messages other than auth and heartbeat go to every channel observer, and any
 * reply an observer returns goes back on the sender's own encoding. State observers hear about
 * every new connection, including ones that existed before they subscribed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared.IPC
{
    /// <summary>
    /// All state is static, so the whole process shares a single pair of servers and client
    /// registries.
    /// </summary>
    public class PluginWSChannel
    {
        readonly static string TAG = "SuperBrowserPluginWSProvider";

        /// <summary>
        /// Server for remote and OpenAPI peers; its clients are stored in the map below under their
        /// ConnectionInfo.ClientPort, which is unique per open TCP connection on the loopback
        /// interface.
        /// </summary>
        private static WebSocketServer sServerRemote;
        private static Dictionary<int, Client> sRemoteClientMap = new Dictionary<int, Client>();

        /// <summary>
        /// Server for browser plugins; its port also feeds GetWSKey, so a plugin must know this
        /// port to encrypt and decrypt traffic.
        /// </summary>
        private static WebSocketServer sServer;

        //key-guid
        private static Dictionary<string, List<Client>> sClientMap = new Dictionary<string, List<Client>>();

        /// <summary>
        /// Channel observers receive non-control messages; a non-null return value from an observer
        /// is sent back to the sender as a reply.
        /// </summary>
        private static List<IPluginWSChannelObserver> sObserverList = new List<IPluginWSChannelObserver>();

        //WS状态观察者
        private static List<IPluginWSStateObserver> sStateObserverList = new List<IPluginWSStateObserver>();

        //每个进程各自的密钥种子，端口的密钥由它得出
        private static readonly string sWSKeySeed = Guid.NewGuid().ToString("N");

        /// <summary>
        /// The observer is first added under the lock, then told about every remote client and
        /// every authenticated plugin client that is already connected, so a late subscriber sees
        /// the same set of connections as an early one.
        /// </summary>
        public static void AddStateObserver(IPluginWSStateObserver observer)
        {
            if (observer == null) return;
            lock (sStateObserverList)
            {
                sStateObserverList.Add(observer);
            }

            foreach (var item in sRemoteClientMap)
            {
                observer.OnClientConnect(item.Value);
            }

            foreach (var item in sClientMap)
            {
                List<Client> clients = item.Value;
                foreach (Client client in clients)
                {
                    observer.OnClientConnect(client);
                }
            }
        }

        public static void RemoveStateObserver(IPluginWSStateObserver observer)
        {
            if (null != observer)
            {
                lock (sStateObserverList)
                {
                    if ( sStateObserverList.Contains(observer))
                    {
                        sStateObserverList.Remove(observer);
                    }
                }
            }
        }

        public static void AddObserver(IPluginWSChannelObserver observer)
        {
            if (observer == null) return;
            sObserverList.Add(observer);
        }

        public static void RemoveObserver(IPluginWSChannelObserver observer)
        {
            if (null != observer)
            {
                if (sObserverList.Contains(observer))
                {
                    sObserverList.Remove(observer);
                }
            }
        }

        /// <summary>
        /// Returns true when at least one client registered under clientKey has a tag that starts
        /// with the given prefix; a null tag matches any client under that key.
        /// </summary>
        public static bool HasTagPre(string clientKey, string tag)
        {

            return GetClientInMap(clientKey, tag).Count > 0;
        }

        //return 0 if not running 
        public static int GetPort()
        {
            return sServer == null ? 0 : sServer.Port;
        }

        #region clientmap
        /// <summary>
        /// Does nothing if the client never authenticated (null clientKey) or is already gone. An
        /// empty list is dropped so that the map's keys are exactly the clientKeys that have at
        /// least one live client.
        /// </summary>
        static private void RemoveClientInMap(Client client)
        {
            lock (sClientMap)
            {
                if (client.clientKey != null && sClientMap.TryGetValue(client.clientKey, out var clients))
                {
                    clients.Remove(client);
                    if (clients.Count == 0) sClientMap.Remove(client.clientKey);
                }
            }
        }

        /// <summary>
        /// Callers must ensure clientKey is non-null, because the dictionary lookup throws on a
        /// null key; HandWsAuthoModule checks this first.
        /// </summary>
        static private void AddClientInMap(Client client)
        {
            lock (sClientMap)
            {
                if (!sClientMap.TryGetValue(client.clientKey, out var clients))
                {
                    sClientMap[client.clientKey] = clients = new List<Client>();
                }
                clients.Add(client);
            }
        }

        //tag为前缀，null时取该key的全部
        static private List<Client> GetClientInMap(string clientKey, string tag) 
        {
            // Returns a new list, so callers can send to or close the clients without holding the
            // lock. Example: with clients tagged "editor-1", "editor-2" and null, the prefix
            // "editor" returns the first two, and the client with a null tag is returned only when
            // the prefix is null.
            lock (sClientMap)
            {
                if (clientKey == null || !sClientMap.TryGetValue(clientKey, out var clients)) return new List<Client>();
                return clients.Where(c => tag == null || (c.tag != null && c.tag.StartsWith(tag))).ToList();
            }
        }

        static private bool HasClientInMap(object client)
        {
            return false;
        }
        #endregion


        //remot connect
        public static void SendMessageRemotAll(JObject msgInfo)
        {
            // Packs the JSON without a requestId, as plain text, then broadcasts it to every
            // remote client.
            SendMessageRemotAll(PackRemoteMsg(msgInfo, null));
        }

        public static void SendMessageRemotAll(string message)
        {
            lock (sRemoteClientMap)
            {
                foreach (var client in sRemoteClientMap.Values) client.Post(message);
            }
        }

        public static int GetRemotPort()
        {
            return sServerRemote == null ? 0 : sServerRemote.Port;
        }


        public static int GetRemoteContentCount()
        {
            return sRemoteClientMap.Count;
        }

        /// <summary>
        /// 启动两个本机服务：浏览器插件用的（GetPort，消息以端口密钥加密）和远程端/OpenAPI用的（GetRemotPort，明文JSON）
        /// </summary>
        public static void Start()
        {
            // A second call is ignored while the servers run. Binding port 0 lets the OS pick a
            // free port, which GetPort and GetRemotPort report afterwards.
            if (sServer != null) return;
            sServer = new WebSocketServer("ws://127.0.0.1:0");
            sServer.Start(socket =>
            {
                var client = new Client(socket);
                // Plugin sockets are not registered on open; they enter the client map only
                // through the "auth" message handled in OnMessage.
                socket.OnMessage = message => OnMessage(client, ParseMsg(message));
                socket.OnClose = () => RemoveClientInMap(client);
            });
            sServerRemote = new WebSocketServer("ws://127.0.0.1:0");
            sServerRemote.Start(socket =>
            {
                var client = new Client(socket) { portRemote = socket.ConnectionInfo.ClientPort };
                socket.OnOpen = () =>
                {
                    // The remote client becomes visible here before state observers are notified;
                    // a null msgInfo means no auth reply is sent.
                    lock (sRemoteClientMap) sRemoteClientMap[client.portRemote] = client;
                    OnClientConnected(client, null);
                };
                socket.OnMessage = message =>
                {
                    // Text that is not a JSON object parses to null, so it is routed to the
                    // OpenAPI handler together with JSON messages that carry an "api" field.
                    var msgInfo = ParseRemoteMsg(message);
                    // OpenAPI的调用带api，其余交给观察者
                    if (msgInfo == null || msgInfo["api"] != null) OpenApiWSChannel.HandOpenApiMsg(message, client);
                    else OnMessage(client, msgInfo);
                };
                socket.OnClose = () =>
                {
                    lock (sRemoteClientMap) sRemoteClientMap.Remove(client.portRemote);
                    OpenApiWSChannel.OnCloseOpenApiSocket(client);
                };
            });
        }

        #region Browser Plugin Communication

        //插件登记自己：clientKey、browserId、duplicate、tag
        static private void HandWsAuthoModule(Client client, JObject msgInfo)
        {
            // The client is removed under its old key before the new fields are read, so
            // re-authenticating with a different clientKey does not leave a stale entry behind. A
            // missing "duplicate" defaults to 1, and a message without clientKey leaves the client
            // unregistered and unanswered.
            RemoveClientInMap(client);
            client.clientKey = (string)msgInfo["clientKey"];
            client.browserId = (string)msgInfo["browserId"];
            client.duplicate = (int?)msgInfo["duplicate"] ?? 1;
            client.tag = (string)msgInfo["tag"];
            if (client.clientKey == null) return;
            AddClientInMap(client);
            OnClientConnected(client, msgInfo);
        }

        static private void OnPluginInitialized(object client, object msgInfo) { }

        static private void OnHeartbeat(Client client, JObject msgInfo)
        {
            // The heartbeat reply copies the request's requestId through PackMsg, so the plugin
            // can match it to its ping.
            SendMessageToClient(client, new JObject { { "type", "heartbeat" } }, msgInfo);
        }

        static private void OnClientConnected(Client client, JObject msgInfo)
        {
            lock (sStateObserverList)
            {
                foreach (var stateObserver in sStateObserverList)
                {
                    stateObserver.OnClientConnect(client);
                }
            }
            // Only plugin auth passes a msgInfo, so only plugins get the encrypted
            // {"type":"auth","success":true} reply.
            if (msgInfo != null) SendMessageToClient(client, new JObject { { "type", "auth" }, { "success", true } }, msgInfo);
        }

        static private void OnMessage(Client client, JObject msgInfo)
        {
            // Undecryptable or non-JSON plugin messages reach this point as null and are dropped
            // silently.
            if (msgInfo == null) return;
            switch ((string)msgInfo["type"])
            {
                case "auth":
                    HandWsAuthoModule(client, msgInfo);
                    return;
                case "heartbeat":
                    OnHeartbeat(client, msgInfo);
                    return;
            }
            // A snapshot array is iterated, so an observer that adds or removes observers during
            // the callback does not break the loop. A nonzero portRemote marks a remote client,
            // which gets a plaintext reply; plugin clients get an encrypted one.
            foreach (var observer in sObserverList.ToArray())
            {
                // 观察者返回的内容作为这条消息的回复
                var reply = observer.OnMessage(client, msgInfo);
                if (reply == null) continue;
                if (client.portRemote != 0) SendMessageToRemote(client, reply, msgInfo);
                else SendMessageToClient(client, reply, msgInfo);
            }
        }

        public static bool SendMessage(IBrowserDataProvider dataProvider, JObject msgInfo, string tag = null)
        {
            // The provider's BrowserId is used as the clientKey. The result is false when the
            // provider is null or no client under that key matches the tag prefix.
            return dataProvider != null && SendMessage(dataProvider.BrowserId, msgInfo, tag);
        }

        static private bool SendMessage(string clientKey, JObject msgInfo, string tag = null) 
        {
            var clients = GetClientInMap(clientKey, tag);
            foreach (var client in clients) SendMessageToClient(client, msgInfo);
            return clients.Count > 0;
        }

        public static void SendMessageBrowserAll(JObject msgInfo)
        {
            lock (sClientMap)
            {
                foreach (var client in sClientMap.Values.SelectMany(c => c)) SendMessageToClient(client, msgInfo);
            }
        }

        public static void ClearClient(string clientKey)
        {
            // Each client is removed from the map before it is closed, so the OnClose callback
            // that follows finds nothing left to remove.
            foreach (var client in GetClientInMap(clientKey, null))
            {
                RemoveClientInMap(client);
                client.Close();
            }
        }

        static private void SendMessageToClient(Client client, JObject msgInfo, JObject requestMsgInfo = null) 
        {
            SendMessageToClient(client, PackMsg(msgInfo, requestMsgInfo));
        }

        static private void SendMessageToClient(Client client, string message)
        {
            client.Post(message);
        }

        public static string GetWSKey(int port)
        { return SecurityHelper.GetMD5(sWSKeySeed + port); }
        //SecurityHelper缓存的加解密对象不能并发使用，与它的清理共用一把锁
        static private string AESDecryptString(string data, int port)
        {
            // Trailing NUL characters left by the decryption are trimmed so that JObject.Parse
            // sees only the JSON text.
            lock (typeof(Dictionary<string, System.Security.Cryptography.ICryptoTransform>)) return SecurityHelper.AESDecryptString(data, GetWSKey(port)).TrimEnd('\0');
        }

        static private string AESEncryptString(string data, int port)
        {
            lock (typeof(Dictionary<string, System.Security.Cryptography.ICryptoTransform>)) return SecurityHelper.AESEncryptString(data, GetWSKey(port));
        }

        //解不开或不是JSON对象的消息为null
        static private JObject ParseMsg(string message)
        {
            try
            {
                // The plugin server's current port selects the key. If the servers are stopped,
                // GetPort returns 0 and the key for port 0 is used.
                return JObject.Parse(AESDecryptString(message, GetPort()));
            }
            catch (Exception)
            {
                return null;
            }
        }

        //回复带上请求的requestId
        static private string PackMsg(JObject msgInfo, JObject requestMsgInfo = null)
        {
            // msgInfo is modified in place, so a JObject passed in by the caller carries the
            // requestId afterwards.
            if (requestMsgInfo?["requestId"] != null) msgInfo["requestId"] = requestMsgInfo["requestId"];
            return AESEncryptString(msgInfo.ToString(Formatting.None), GetPort());
        }

        static private string PackMsg(object jsonData, string tag = "")
        {
            return null;
        }
        #endregion

        #region Browser & remote Communication

        static private void SendMessageToRemote(Client client, JObject msgInfo, JObject requestMsgInfo = null) 
        {
            client.Post(PackRemoteMsg(msgInfo, requestMsgInfo));
        }

        static private JObject ParseRemoteMsg(string message)
        {
            try
            {
                return JObject.Parse(message);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static private string PackRemoteMsg(JObject msgInfo, JObject requestMsgInfo = null)
        {
            // Same requestId echo as PackMsg, but the compact JSON is returned without encryption.
            if (requestMsgInfo?["requestId"] != null) msgInfo["requestId"] = requestMsgInfo["requestId"];
            return msgInfo.ToString(Formatting.None);
        }

        static private string PackRemoteMsg(object jsonData, string tag = "")
        {
            return null;
        }

        #endregion
        static private void CloseAllClient()
        {
            List<Client> clients;
            // Locks are taken in the order client map, then remote map. Both maps are emptied
            // before any socket closes, so the OnClose handlers find nothing to remove.
            lock (sClientMap) lock (sRemoteClientMap)
            {
                clients = sClientMap.Values.SelectMany(c => c).Concat(sRemoteClientMap.Values).ToList();
                sClientMap.Clear();
                sRemoteClientMap.Clear();
            }
            // 关闭时会回调OnClose，所以在锁外关
            foreach (var client in clients) client.Close();
        }

        public static void Stop()
        {
            CloseAllClient();
            sServer?.Dispose();
            sServerRemote?.Dispose();
            // Clearing the fields lets a later Start create fresh servers on new ports.
            sServer = sServerRemote = null;
        }
    }
}
