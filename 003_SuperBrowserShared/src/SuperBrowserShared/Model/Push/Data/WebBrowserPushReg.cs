/*
 * Keeps a process-wide registry of push subscriptions, each pairing an event name with a browser
 * id and a duplicate value. GetInstance lazily creates a shared instance, and Add and Clear modify
 * the list under the same static lock. The constructor is public, so instances created directly
 * are separate from the shared one but still contend for that lock.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Model.Push.Data
{
    public class WebBrowserPushReg
    {
        private static object lockobject = new object();

        private static WebBrowserPushReg instance;

        private List<WebPush> regList = new List<WebPush>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static WebBrowserPushReg GetInstance()
        {
            lock (lockobject)
            {
                // Creating the instance inside the lock means concurrent first calls get the same
                // object.
                instance = instance ?? new WebBrowserPushReg();
            }

            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(string eventName, string browserid, int duplicate)
        {
            lock (lockobject)
            {
                WebPush webPush = new WebPush(eventName, browserid, duplicate);
                // There is no duplicate check, so adding the same triple twice stores two entries.
                regList.Add(webPush);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            lock (lockobject)
            {
                regList.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WebBrowserPushReg()
        {
        }

        /// <summary>
        /// Passes the event name as the request type and a JSON object with browserid and duplicate
        /// as the payload, and also keeps both values in public fields.
        /// </summary>
        private class WebPush : PushData
        {
            public string browserid;

            public int duplicate;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public WebPush(string request_type, string browserid, int duplicate) : base(request_type, JObject.FromObject(new
            {
                browserid,
                duplicate
            }), null, false)
            {
                this.browserid = browserid;
                this.duplicate = duplicate;
            }
        }
    }
}
