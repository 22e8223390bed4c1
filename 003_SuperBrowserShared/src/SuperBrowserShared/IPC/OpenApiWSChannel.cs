/*
 * Serves requests from OpenAPI WebSocket clients. HandOpenApiMsg parses each message, records its
 * requestId against the sending Client, parses the "params" field into an argument object and
 * picks a reply by the "api" field. Every reply goes through CallbackMsg, which packs it as base64
 * JSON and sends it to the recorded client or broadcasts it through PluginWSChannel. A
 * preset-script list fetched from SBAPPServerAPI is cached in static state and refreshed at most
 * once every ten minutes. OnCloseOpenApiSocket removes a closed client's entries from the map.
 */
using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.Network;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.IPC
{
    public static partial class OpenApiWSChannel
    {
        private static readonly String TAG = "OpenApiWSChannel";

        /// <summary>
        /// Maps each requestId to the client that sent it. HandOpenApiMsg fills it, CallbackMsg
        /// reads it and OnCloseOpenApiSocket prunes it. TryAdd keeps the first client when an id
        /// repeats.
        /// </summary>
        private static readonly ConcurrentDictionary<String, Client> sRequestClientMap = new ConcurrentDictionary<string, Client>();

        private static readonly int sBaseKey = new Random(Guid.NewGuid().GetHashCode()).Next(48, 112);

        /// <summary>
        /// Environment.TickCount at the last refresh start, where 0 means no load has started yet.
        /// </summary>
        private static int sLastLoadTime = 0;

        /// <summary>
        /// The background load replaces this reference with a new array and never changes the old
        /// one in place.
        /// </summary>
        private static JArray sPresetScripts = new JArray();

        /// <summary>
        /// Starts a background load without waiting, so an early request may already find data.
        /// </summary>
        public static void Init()
        {
            GetPresetScripts();
        }

        /// <summary>
        /// 发给所有OpenAPI连接（PluginWSChannel的远程端）
        /// </summary>
        public static void SendMsgToAll(String msg)
        {
            PluginWSChannel.SendMessageRemotAll(msg);
        }

        private static String ToBase64String(object data)
        {
            return Convert.ToBase64String(JsonUtils.ToJsonBuffer(data));
        }

        private static String ToStringBase64(object data)
        {
            // The value's ToString must be valid base64, which is decoded and read as UTF-8. Bad
            // base64 throws FormatException.
            return JsonUtils.ToStringUTF8(Convert.FromBase64String(data.ToString()));
        }

        private static JObject ParseMsg(object message)
        {
            String rawJsonStr;
            if (message is string)
            {
                rawJsonStr = (string)message;
            }
            else
            {
                rawJsonStr = ToStringBase64(message);
            }

                // Throws on malformed JSON or on a top-level value that is not an object, and
                // callers catch it.
                var item = JObject.Parse(rawJsonStr);
                return item;
        }

        private static String PackMsg(Object jsonData)
        {
            // Both branches hand a string to ToBase64String, and non-strings are serialized with
            // Json.NET first.
            if (jsonData is String)
                return ToBase64String(jsonData);
            return ToBase64String(JsonConvert.SerializeObject(jsonData));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static String AESDecryptString(Object data)
        {
            String ret = data as String;
            if (ret == null)
            {
                ret = ToStringBase64(data);
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static String AESEncryptString(Object data)
        {
            String ret = data as String;
            if (ret == null)
            {
                // Non-strings become Json.NET text, which SetOpenApiScriptsInfo embeds as a string
                // value.
                ret = JsonConvert.SerializeObject(data);
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JArray GetPresetScripts(bool isWait = false)
        {
            // 十分钟内不重新加载；不等待时先返回已有的，加载在后台进行
            if (sLastLoadTime == 0 || Environment.TickCount - sLastLoadTime > 10 * 60 * 1000)
            {
                // The timestamp is set before the load starts, so calls inside the window start no
                // second load. An empty or failed fetch also waits ten minutes before the next
                // try.
                sLastLoadTime = Environment.TickCount;
                var load = TaskHelpers.Run(() =>
                {
                    var text = SBAPPServerAPI.GetPresetScripts();
                    // An empty response keeps the previous list.
                    if (!String.IsNullOrEmpty(text)) sPresetScripts = JArray.Parse(text);
                });
                // When waiting, an exception from the task comes out of Wait as an
                // AggregateException. Without waiting, the caller gets the current list, which is
                // an empty JArray before the first load finishes.
                if (isWait) load.Wait();
            }
            return sPresetScripts;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetOpenApiScriptsInfo(JArray pathList, JArray jsCodeArr, String browserID)
        {
            String scriptsInfoStr = AESEncryptString(new JObject { { "kernel", pathList }, { "scripts", jsCodeArr } });
            JObject stuff = new JObject { { "api", "setOpenApiScriptsInfo" }, { "scriptsInfo", scriptsInfoStr }, { "browser", browserID } };
            SendMsgToAll(PackMsg(stuff));

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CallbackMsg(String requestId, JObject msg)
        {
            // This changes the caller's object so the client can match the reply to its request.
            msg["requestId"] = requestId;

            // A request id with no recorded client, such as a missing one, is answered by
            // broadcasting to every connected client.
            if (requestId == null || !sRequestClientMap.TryGetValue(requestId, out var client))
            {
                SendMsgToAll(PackMsg(msg));
            }
            else
            {
                // The entry stays in the map after replying. If WS is null, the reply is not sent.
                client.WS?.Send(PackMsg(msg));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HandOpenApiMsg(String message, Client client)
        {
            JObject metaJson = null;
            String reqId = null;
            try
            {
                metaJson = ParseMsg(message);
                reqId = (String)metaJson["requestId"];

                // A message without requestId gives a null key, and TryAdd then throws
                // ArgumentNullException. Since metaJson is already set, processing goes on, and
                // the reply is later broadcast.
                sRequestClientMap.TryAdd(reqId, client);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("catch" + ex.Message);
            }

            if (metaJson == null)
            {
                return false;
            }

            JObject args = null;
            try
            {
                // Despite the name, this only passes a string through unchanged or base64-decodes a
                // non-string value (the JToken "params" always is one); no decryption takes place.
                String requestString = AESDecryptString(metaJson.GetValue("params"));
                args = JObject.Parse(requestString);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xxxxxxxxxxxxxxx3333333");
                var text = ex.Message;
                Debug.WriteLine(text);
                // The failure text goes back to the requester, or to all clients when the id is
                // unknown.
                CallbackMsg(reqId, new JObject { { "success", false }, { "text", text } });
                return false;
            }

            var headers = new System.Collections.Generic.Dictionary<string, string>();
            try
            {
                // The cast throws if "headers" is not an object. The catch below logs it and
                // leaves headers incomplete.
                var headerObj = (JObject)args.GetValue("headers");
                if (headerObj != null)
                {
                    foreach (var item in headerObj)
                    {
                        headers.Add(item.Key, item.Value.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("error, header:" + ex.Message);
            }

            var apiName = (String)metaJson["api"];
            switch (apiName)
            {
                case "getPresetScripts":
                    // Waiting makes the reply reflect a fresh fetch whenever a refresh is due.
                    CallbackMsg(reqId, new JObject { { "success", true }, { "data", GetPresetScripts(true) } });
                    break;
                default:
                    Debug.WriteLine("xxxxxxxxxxxxxxx4444444");
                    CallbackMsg(reqId, new JObject { { "success", false }, { "text", "Not support:" + apiName } });
                    break;
            }

            // true only means the envelope parsed, even when the api was unsupported.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnCloseOpenApiSocket(Client client)
        {
            // ConcurrentDictionary allows removal during enumeration, so every entry matching this
            // client is removed.
            foreach (var item in sRequestClientMap)
            {
                if (item.Value == client)
                {
                    Debug.WriteLine("XXXXXOnCloseOpenApiSocket: remove requestId:" + item.Key);
                    sRequestClientMap.TryRemove(item.Key, out var ignore);
                }
            }
        }
    }
}
