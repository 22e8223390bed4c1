/*
 * Keeps, per browser id, the running network channel and the endpoint NetModel it produced, in two
 * static concurrent maps shared by all callers. Start launches a channel and, only when it
 * succeeds, records both the channel and its model. The GetStartUp* and GetLocalIp lookups then
 * read only the saved model, including fields pulled from its Extended JSON, and return null or -1
 * when something is absent. Stop and Moinitr remove channels and stop them on a background task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Threading.Tasks;

namespace SuperBrowserShared.Model.NetChannel
{
    public partial class NetChannelManager
    {
        private static readonly string TAG = "NetChannelManager";

        /// <summary>
        /// Browser id to its running channel; at most one channel per browser, since a later
        /// successful start replaces the entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, INetChannel> mNetChannelDic = new ConcurrentDictionary<string, INetChannel>();

        /// <summary>
        /// Browser id to the endpoint the channel reported. Nothing in this class removes entries,
        /// so the lookups still answer after Stop.
        /// </summary>
        private static readonly ConcurrentDictionary<string, NetModel> mLocalIpInfo = new ConcurrentDictionary<string, NetModel>();

        #region SaveLocalIp

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveLocalInfo(string browserId, NetModel netModel)
        {
            // Last writer wins: an existing entry is replaced by the new model.
            mLocalIpInfo.AddOrUpdate(
                browserId
                , netModel
                , (x, y) =>
                {
                    return netModel;
                });
        }

        #endregion





        #region GetLocalIp


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLocalIp(string browserId)
        {
            NetModel netModel = null;
            mLocalIpInfo.TryGetValue(
                browserId
                , out netModel);

            // A browser that never started successfully has no entry, so the caller gets null
            // rather than an exception.
            if (netModel == null)
            {
                return null;
            }

            return netModel.Ip;
        }



        #endregion




        #region StartUp

        /// <summary>
        /// Starts the channel (SSH tunnels connect now), keeps it and its endpoint for the browser.
        /// </summary>
        private static NetModel StartChannel<T>(INetChannel netChannel, string browserId)
        {
            var netModel = netChannel.Start(startSshServer: true);
            // A null or error result is returned without being stored, so any earlier channel and
            // endpoint for this browser stay in place.
            if (netModel != null && !netModel.IsError)
            {
                mNetChannelDic[browserId] = netChannel;
                SaveLocalInfo(browserId, netModel);
            }
            return netModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NetModel Start(INetChannel netChannel, string browserId)
        {
            NetModel result;
            try
            {
                result = StartChannel<object>(netChannel, browserId);
            }
            catch (Exception exception)
            {
                // Exceptions from starting are turned into an error NetModel, so callers test
                // IsError instead of catching.
                LogUtil.E(NetChannelManager.TAG, exception.Message + "::" + exception.StackTrace);
                result = new NetModel
                {
                    IsError = true,
                    ErrorMsg = exception.Message
                };
            }
            return result;
        }

        #endregion


        #region GetStartUpUri

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UriInfo GetStartUpUri(string browserId)
        {
            NetModel netModel = null;
            mLocalIpInfo.TryGetValue(
                browserId
                , out netModel);

            if (netModel == null)
            {
                return null;
            }

            // A new UriInfo is built on each call from the saved model's connection fields.
            return new UriInfo
            {
                Ip = netModel.Ip,
                Port = netModel.Port,
                Scheme = netModel.Scheme,
                Username = netModel.Username,
                Password = netModel.Password,
            };
        }

        #endregion


        #region GetStartUpProxyUrl

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<UriInfo> GetStartUpProxyUrl(string browserId)
        {
            NetModel netModel = null;
            mLocalIpInfo.TryGetValue(
                browserId
                , out netModel);

            if (netModel == null)
            {
                return null;
            }

            var extended = netModel.Extended;
            if (extended == null)
            {
                return null;
            }

            // "proxy_list" is read as a sequence of objects with "ip", "port" and optional
            // "username" and "password" keys.
            var jProxyList = extended.Property("proxy_list")?.Value;    
            if (jProxyList == null)
            {
                return null;
            }

            // An empty "proxy_list" yields an empty list, not null.
            var proxyList = new List<UriInfo>();
            jProxyList.ToList().ForEach(host =>
            {
                var uri = new UriInfo
                {
                    Ip = host["ip"].ToString(),
                    Port = int.Parse(host["port"].ToString()),
                    Username = host["username"]?.ToString(),
                    Password = host["password"]?.ToString(),
                };
                proxyList.Add(uri);
            });
            return proxyList;
        }

        #endregion



        #region GetStartUpHosts

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStartUpHosts(string browserId)
        {
            NetModel netModel = null;
            mLocalIpInfo.TryGetValue(
                browserId
                , out netModel);

            if (netModel == null)
            {
                return null;
            }

            var extended = netModel.Extended;
            if (extended == null)
            {
                return null;
            }

            var host = extended.Property("hosts")?.Value;
            // ToString gives the plain text of a string token, or the JSON text of an object or
            // array token.
            return host?.ToString();
        }

        #endregion


        #region GetStartUpPort

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetStartUpPort(string browserId)
        {
            NetModel netModel = null;
            mLocalIpInfo.TryGetValue(
                browserId
                , out netModel);

            if (netModel == null)
            {
                return -1;
            }

            var extended = netModel.Extended;
            if (extended == null)
            {
                return -1;
            }

            // The key is "Port" with a capital P, unlike the lowercase "port" inside proxy_list
            // entries.
            var port = extended.Property("Port")?.Value;
            if (port == null)
            {
                return -1;
            }

            // The explicit JToken conversion throws if the value is not a number; for example,
            // {"Port": 9222} returns 9222.
            return (int)port;
        }

        #endregion






        #region Stop

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Stop(string browserId)
        {
            // The query is lazy and is run inside the task; keys are unique, so it matches at most
            // one entry.
            var dis = mNetChannelDic.Where(p => p.Key.Equals(browserId));
            // Stopping happens in the background, so Stop returns before the channel has stopped.
            Task.Run(() =>
            {
                foreach (var dic in dis)
                {
                    var netChannel = dic.Value;

                    // TryRemove overwrites netChannel with the removed value, or with null if
                    // another call removed it first; the null-conditional call covers that case.
                    mNetChannelDic.TryRemove(
                        browserId,
                        out netChannel);

                    netChannel?.Stop();
                }
            });
        }

        #endregion



        #region FindNetChannel


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static INetChannel FindNetChannel(string browserId, Type clazz)
        {
            if (!mNetChannelDic.TryGetValue(browserId, out INetChannel netChannel))
            {
                return null;
            }

            // The runtime type must equal clazz exactly; a channel of a subclass of clazz is not
            // returned.
            if (clazz == netChannel.GetType())
            {
                return netChannel;
            }

            return null;
        }

        #endregion




        #region Mo init

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Moinitr()
        {
            // Each Stop only queues its own background task, so this returns before any channel
            // has stopped.
            foreach (var _v in mNetChannelDic)
            {
                Stop(_v.Key);
            }
        }
        #endregion
    }


}
