using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SuperBrowserCommonShared.Browser;

namespace SuperBrowserShared.IPC
{
    public class PluginWSChannel
    {
        readonly static string TAG = "SuperBrowserPluginWSProvider";

        private static WebSocketServer sServerRemote;
        /// <summary>
        /// Remote clients are keyed by an int, unlike the string-keyed browser client map.
        /// </summary>
        private static Dictionary<int, Client> sRemoteClientMap = new Dictionary<int, Client>();

        private static WebSocketServer sServer;

        //key-guid
        private static Dictionary<string, List<Client>> sClientMap = new Dictionary<string, List<Client>>();

        private static List<IPluginWSChannelObserver> sObserverList = new List<IPluginWSChannelObserver>();

        //WS状态观察者
        private static List<IPluginWSStateObserver> sStateObserverList = new List<IPluginWSStateObserver>();

        public static void AddStateObserver(IPluginWSStateObserver observer)
        {
            if (observer == null) return;
            // The observer is added before the replay, so the replay loops below include it and
            // every other registered state observer, which may then see these clients a second
            // time.
            lock (sStateObserverList)
            {
                sStateObserverList.Add(observer);
            }

            // Replays a connect event for every remote client already tracked, so an observer
            // added late still sees each current connection once.
            foreach (var item in sRemoteClientMap)
            {
                var client = item.Value;
                var list = sStateObserverList;
                // The replay holds the observer-list lock while calling OnClientConnect, so an
                // observer that calls AddStateObserver or RemoveStateObserver from inside that
                // callback re-enters this lock on the same thread and changes the list being
                // enumerated, which throws.
                lock (list) 
                {
                    foreach (var stateObserver in list)
                    {
                        stateObserver.OnClientConnect(client);
                    }
                }
            }

            // Browser clients are replayed after remote ones; each key in this map can hold
            // several clients, and each is announced separately.
            foreach (var item in sClientMap)
            {
                List<Client> clients = item.Value;
                foreach (Client client in clients)
                {
                    var list = sStateObserverList;
                    lock (list)
                    {
                        foreach (var stateObserver in list)
                        {
                            stateObserver.OnClientConnect(client);
                        }
                    }
                }
            }
        }

        public static void RemoveStateObserver(IPluginWSStateObserver observer)
        {
            if (null != observer)
            {
                lock (sStateObserverList)
                {
                    // The Contains check only guards Remove; removing a missing item from a List
                    // is already a no-op.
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
            // Unlike the state observer list, this list is changed without a lock, so adding or
            // removing here while messages are being dispatched to observers can break that
            // enumeration.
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

        public static bool HasTagPre(string clientKey, string tag)
        {

            return true;
        }

        //return 0 if not running 
        public static int GetPort()
        {
            return 0;
        }

        #region clientmap
        static private void RemoveClientInMap(object client)
        {
        }

        static private void AddClientInMap(object client)
        {
        }

        static private List<Client> GetClientInMap(object clientKey, object tag) 
        {
            return null;
        }

        static private bool HasClientInMap(object client)
        {
            return false;
        }
        #endregion


        //remot connect
        public static void SendMessageRemotAll(JObject msgInfo)
        {
        }

        public static int GetRemotPort()
        {
            // Yields 0 when the remote server has not been created, matching the "0 if not
            // running" convention of GetPort.
            return sServerRemote == null ? 0 : sServerRemote.Port;
        }


        public static int GetRemoteContentCount()
        {
            // Counts tracked remote clients, read without a lock.
            return sRemoteClientMap.Count;
        }

        public static void Start() { }

        #region Browser Plugin Communication

        static private void HandWsAuthoModule(object client, object msgInfo)
        { }

        static private void OnPluginInitialized(object client, object msgInfo) { }

        static private void OnHeartbeat(object client, object msgInfo) { }

        static private void OnClientConnected(object client, object msgInfo) { }

        static private void OnMessage(object client, object msgInfo) { }

        public static bool SendMessage(IBrowserDataProvider dataProvider, JObject msgInfo, string tag = null)
        {
            return false;
        }

        static private bool SendMessage(object clientKey, object msgInfo, string tag = null) 
        {
            return false;
        }

        public static void SendMessageBrowserAll(JObject msgInfo)
        { }

        public static void ClearClient(string clientKey)
        { }

        static private void SendMessageToClient(object client, object msgInfo, JObject requestMsgInfo = null) 
        { }

        static private void SendMessageToClient(object client, object message)
        {
        }

        public static string GetWSKey(int port)
        { return null; }
        static private string AESDecryptString(object data, int port) { return null; }

        static private string AESEncryptString(object data, int port) { return null; }

        static private JObject ParseMsg(object message) { return null; }

        static private string PackMsg(object msgInfo, JObject requestMsgInfo = null)
        {
            return null;
        }

        static private string PackMsg(object jsonData, string tag = "")
        {
            return null;
        }
        #endregion

        #region Browser & remote Communication

        static private void SendMessageToRemote(object client, object msgInfo, JObject requestMsgInfo = null) 
        { }

        static private JObject ParseRemoteMsg(object message) { return null; }

        static private string PackRemoteMsg(object msgInfo, JObject requestMsgInfo = null)
        {
            return null;
        }

        static private string PackRemoteMsg(object jsonData, string tag = "")
        {
            return null;
        }

        #endregion
        static private void CloseAllClient()
        { }

        public static void Stop()
        { }
    }
}
