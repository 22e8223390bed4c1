/*
 * Registers local WebSocket services by key in one locked dictionary. StartService opens a
 * loopback server and stores it, RemoveService drops and disposes one, and the readers return
 * copies. Callbacks and disposal run outside the lock, so they may call back into the registry.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The local socket services (VPN profiles) the browsers use, by key.
    /// </summary>
    public static class ServiceManager
    {
        public static string DefServiceKey = "interior";
        private static readonly Dictionary<string, VPNProfile> sServices = new Dictionary<string, VPNProfile>();

        public static void ResetMethod()
        {
        }

        public static void EachService(Action<string, VPNProfile> action)
        {
            KeyValuePair<string, VPNProfile>[] list;
            lock (sServices)
            {
                list = sServices.ToArray();
            }

            foreach (var item in list)
            {
                action(item.Key, item.Value);
            }
        }

        public static IEnumerable<VPNProfile> AllServices()
        {
            lock (sServices)
            {
                // Returns an array copy, so later changes to the registry don't affect callers.
                return sServices.Values.ToArray();
            }
        }

        public static VPNProfile GetService(string key)
        {
            lock (sServices)
            {
                return sServices.TryGetValue(key, out VPNProfile profile) ? profile : null;
            }
        }

        public static void RemoveService(string key)
        {
            VPNProfile profile;
            lock (sServices)
            {
                if (key == null || !sServices.TryGetValue(key, out profile))
                {
                    return;
                }

                sServices.Remove(key);
            }

            // Disposed after the lock is released, so a slow shutdown does not block other
            // registry calls; a missing or null key returns earlier without doing anything.
            profile.WebsocketServer?.Dispose();
        }

        // 开启一个本地 socket 服务
        public static Fleck.WebSocketServer StartService(string key, object option)
        {
            // Port 0 lets the system choose a free loopback port.
            Fleck.WebSocketServer server = new Fleck.WebSocketServer("ws://127.0.0.1:0");
            // Accepted connections get an empty handler, so no socket events are handled.
            server.Start(socket => { });
            lock (sServices)
            {
                // An existing entry under the same key is replaced by the new server.
                sServices[key] = new VPNProfile { IsStart = true, WebsocketServer = server };
            }

            return server;
        }
    }
}
