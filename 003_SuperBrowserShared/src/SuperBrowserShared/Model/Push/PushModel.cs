/*
 * Runs one process-wide push channel over a WebSocket: it gets a sign token, opens the socket,
 * sends a sign frame, routes incoming JSON events to listeners by requestType, and sends outgoing
 * events. A login notice goes OnLogin → Heartbeat → SendJobject(LOGIN), which calls the HTTP login
 * interface in the background, stores the returned token in loginSign and calls Connect; OnOpen
 * then sends the sign frame and sets Status. Closes and errors clear Status, reach listeners as a
 * synthetic CLOSED event and notify StatusChange observers. After a close, a new socket is opened
 * following a delay from the backoff table, unless the close was self-initiated or the control
 * mode is not Admin. The methods share Status, close_by_self, loginTry, the static loginSign and
 * the current websocket, and outgoing work runs on background delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SuperBrowserShared.Net.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Core.Login.Model;
using SuperBrowserShared.Net.Http;
using SuperBrowserShared.UI.popmsg;
using SuperBrowserShared.Network;
using WebSocketSharp;

namespace SuperBrowserShared.Model.Push
{
    public class PushModel:IPushLisener,IUserObserver
    {

        private static readonly string TAG = "推送模块";

        // requestType：推送事件名（PUSH_DATA_ALL_PUSH 收全部）
        public const string PUSH_LOGIN = "LOGIN";
        public const string PUSH_LOGOUT = "LOGOUT";
        public const string PUSH_CLOSE = "CLOSE";
        public const string PUSH_STREAM = "STREAM";
        public const string PUSH_OPATE = "OPATE";
        public const string PUSH_OPATE_INOUT = "OPATE_INOUT";
        public const string PUSH_INOUT = "INOUT";
        public const string PUSH_ONSAVEPLUGIN = "ONSAVEPLUGIN";
        public const string PUSH_DATA_ALL_PUSH = "ALL";
        public const string PUSH_NOTICE = "NOTICE";
        public const string PUSH_TODO = "TODO";
        private const long AutoClearCacheTick = 60;

        private static PushModel instance;
        private static Object lockobject = new Object();

        public new event IPushLisener.OpenHandler Open;
        public new event IPushLisener.CloseHandler Close;
        public new event IPushLisener.SendHandler Send;


        /// <summary>
        /// Maps each requestType to its listener list; the ALL key holds listeners added without an
        /// event name. A list is created on the first add and stays in the map, possibly empty,
        /// after removals.
        /// </summary>
        private Dictionary<string, List<IPushObject>> pushLisens;



        private PushHelper pushHelper;

        private WebSocket websocket;

        /// <summary>
        /// Becomes true only once OnOpen has sent a sign frame, and false on close, error or
        /// log-out. LoginSuccess and the LOGIN send path check it to avoid a second connect.
        /// </summary>
        public bool Status = false;

        public event StatusChangeHandler StatusChange;
        public delegate void StatusChangeHandler(bool status);

        /// <summary>
        /// Set by log-out so the close that follows is reported with reason aggregator and starts
        /// no reconnect. Connect and OnContented clear it again.
        /// </summary>
        private bool close_by_self=false;
        private int loginTry = 0;
        /// <summary>
        /// Gives the reconnect delays in milliseconds, indexed by loginTry; GetTimeDelay walks
        /// through it and then wraps back to the start.
        /// </summary>
        private int[] loginTimeSpan = { 1000, 2000, 5000, 10000, 15000, 20000, 20 * 1000, 20 * 1000, 30 * 1000, 30 * 1000, 30 * 1000, 20 * 1000 };
        private readonly static List<IPushObserver> sObserverList = new List<IPushObserver>();
        private static string sTimestrap = "";
        private static long AutoClearCacheCount = AutoClearCacheTick;
        /// <summary>
        /// Holds the token sent in the sign frame. It is set either by StartHeartbeat as a hash or
        /// by a successful HTTP login reply, and it is static, so it survives socket replacement.
        /// </summary>
        private static string loginSign;
        /// <summary>
        /// Read on every Connect, so a changed host value takes effect at the next connect or
        /// reconnect.
        /// </summary>
        private string websockServer
        {
            get
            {
                return ClientWebInfo.GetInstance().getFor(ClientWebInfo.WS_HOST_QUERY_KEY);
            }
        }
        /// <summary>
        /// Uses double-checked locking; Init runs before the instance is published, so callers
        /// never get a model whose pushHelper or listener map is unset.
        /// </summary>
        public static PushModel GetInstance() {
            if (instance == null)
            {
                lock (lockobject)
                {
                    if (instance == null)
                    {
                        PushModel model = new PushModel();
                        model.Init();
                        instance = model;
                    }
                }
            }
            return instance;
        }
        private void Init(){
            pushHelper = new PushHelper(this);
            pushLisens = new Dictionary<string, List<IPushObject>>();
            Status = false;
        }

        public void OnLogin(JObject result)
        {
            Console.WriteLine("[Push]Login(收到登陆通知)");
            // Skipped while already signed in, so repeated login notices don't start a second HTTP
            // login or socket.
            if (Status == false) {
                Console.WriteLine("[Push]Recon(收到登陆通知。触发连接)");
                // 以登录的用户、公司与令牌向推送服务器登录，取得签到令牌后连接
                Heartbeat(result["userId"]?.ToString(), result["companyId"]?.ToString(), result["userToken"]?.ToString());
            }
        }
        /// <summary>
        /// For either log-out type, close_by_self is set before Close runs, so the socket's close
        /// handler won't reconnect and the CLOSED event carries reason aggregator.
        /// </summary>
        public void OnLogout(string userId, string type, string msg)
        {
            if ("1".Equals(type))
            {
                Console.WriteLine("[Push]Logout(收到退出登陆通知。关闭推送)");
                close_by_self = true;
                if (websocket != null)
                {
                    Status = false;
                }
            }
            else {
                Console.WriteLine("[Push]Logout(收到退出登陆通知。关闭推送)");
                close_by_self = true;
                if (websocket != null)
                {
                    Status = false;
                }
            }
            websocket?.Close();
            pushHelper.OnUnLogin();
        }
        public void OnPreLogout(string userId, string info)
        {
        }
        /// <summary>
        /// Reconnects only when the previous close was self-initiated, as after a log-out;
        /// LoginSuccess then connects with the stored loginSign.
        /// </summary>
        public void OnContented() {
            Console.WriteLine("[Push]Conten(网络连接)");
            if (close_by_self)
            {
                close_by_self = false;
                //打开推送

                LoginSuccess();
                return;
            }
        }
        /// <summary>
        /// Calls ClearWindowLoading after notifying observers, whether the new status is up or
        /// down.
        /// </summary>
        private void PushStatusChange(bool status) {
            Console.WriteLine("[Push]StatusChange(连接状态修改)"+status);
            if (this.StatusChange != null) {
                this.StatusChange(status);
            }
            ClientMain.ClearWindowLoading();
        }
        /// <summary>
        /// Order: Status is cleared first, then listeners get the synthetic CLOSED event, then
        /// StatusChange observers get false.
        /// </summary>
        public void OnClose(string reason)
        {
            Status = false;
            CloseBySelf();

            PushStatusChange(false);
            Console.WriteLine("[Push]Close(连接关闭)");
        }
        public void OnError(string errmsg)
        {
           
            Console.WriteLine("[Push]OnError(连接失败)" + errmsg);
            Status = false;
            CloseBySelf();
            PushStatusChange(false);
        }
        /// <summary>
        /// Sends the event through OnMessage as if the server had pushed it, for example
        /// {"requestType":"CLOSED","reason":"system"}, so only listeners under CLOSED or ALL
        /// receive it.
        /// </summary>
        private void CloseBySelf()
        {
            Dictionary<string, object> close = new Dictionary<string, object>();
            close.Add("requestType", "CLOSED");
            if (close_by_self)
            {
                close.Add("reason", "aggregator");
            }
            else {
                close.Add("reason", "system");
            }   
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(close);
            
            OnMessage(json);
        }

        /// <summary>
        /// Does nothing while signed in; otherwise it resets the backoff index and opens a fresh
        /// socket that signs in with the current loginSign.
        /// </summary>
        public void LoginSuccess() {
            if (Status)
            {
                return;
            }
            
            PushModel.GetInstance().loginTry=0;
            Console.WriteLine("HttpSignManager.LoginSuccessSign()=>LoginSuccess.Join");
            AppLogin.GetInstance().IsLoginFinished = false;
            Connect();
           
            Console.WriteLine("HttpSignManager.PushModel Connect");
            // The login is marked finished at once only when the open-soft status is false and the
            // MANID status is non-empty; otherwise IsLoginFinished stays false here.
            if (ClientWebInfo.GetInstance().getOpenSoftStatus() == false && ClientWebInfo.GetInstance().getOpenSoftStatus("MANID") != "") {
                AppLogin.GetInstance().IsLoginFinished = true;
            }


        }
        /// <summary>
        /// With 12 entries: calls 1–12 return 1000, 2000, … 20000 (index 11). Call 13 finds
        /// loginTry=12, returns the last entry (20000) and makes loginTry 13, which is above 12, so
        /// it resets to 0. Call 14 starts again at 1000.
        /// </summary>
        private int GetTimeDelay() {
            int delay = 0;
            if (loginTry >= loginTimeSpan.Length)
            {
                delay = loginTimeSpan[loginTimeSpan.Length - 1];
            }
            else {
                delay = loginTimeSpan[loginTry];
            }
            loginTry++;
            if (loginTry > loginTimeSpan.Length)
            {
                loginTry = 0;
            }
            return delay;
        }
        /// <summary>
        /// Creates a fresh socket on every call and closes the one it replaces; the replaced
        /// socket's close is not handled and starts no reconnect.
        /// </summary>
        private void Connect() {
            Console.WriteLine("Connect Clean");
            close_by_self = false;
           
            // The new socket is assigned before the old one is closed, so the old socket's close
            // handler sees sender != websocket and returns without reconnecting.
            var previous = websocket;
            websocket = new WebSocket(websockServer);
            previous?.CloseAsync();
            if (websocket.ReadyState == WebSocketState.Open)
            {
                return;
            }
            
            websocket.OnOpen += (sender, e) => {
                Console.WriteLine("OnOpen " + e);
                LoginSign sign = new LoginSign();
                sign.companyId = ClientWebInfo.GetInstance().GetCompanyId();
                sign.token = loginSign;
                sign.userId = HttpClientSSO.GetInstance().GetUserId();
                JObject json = new JObject();
                // With no token, no sign frame goes out and Status stays false, so the socket
                // stays open but counts as not signed in.
                if (String.IsNullOrEmpty(sign.token))
                {
                    return;
                }
                json.Add("action", "sign");
                json.Add("body", JsonConvert.SerializeObject(sign));
                string str = json.ToString();
                websocket.Send(str);
                Console.WriteLine("OnSign");
                loginTry = 0;
                // Status turns true right after the sign frame is sent; no server reply is
                // awaited. The backoff index is reset at the same point.
                Status = true;
                PushModel.GetInstance().PushStatusChange(true);
                MsgCache.GetInstance().Clear();
            };
            websocket.OnClose += (sender, e) =>
            {
                if (sender != websocket)
                {
                    return;
                }
                // The delay is taken before OnClose, so errors earlier in the same outage have
                // already pushed loginTry toward the longer waits.
                int delay = GetTimeDelay();
                PushModel.GetInstance().OnClose(e.Reason + "重连参考禁觉事件=>Close");
                Console.WriteLine(e.Reason + "尝试重连，连接关闭=>Close时延" + delay + "毫秒");
                // The wait runs on the thread that raised the close event; the conditions are
                // checked again after the wait, because a log-out or a newer Connect may have
                // happened meanwhile.
                Thread.Sleep(delay);
                // Reconnects only while the control mode is Admin, the close was not our own
                // (log-out) and no newer socket replaced this one; otherwise the channel stays closed.
                if (WindowsServerHost.GetInstance().ServerSwitch == WindowsServerHost.Status.Admin && !close_by_self && sender == websocket)
                {
                    Connect();
                }
                
            }; 
            // Has no sender check and starts no reconnect by itself; it reports the failure and
            // advances loginTry, and any reconnect comes from the close handler.
            websocket.OnError += (sender, e) =>
            {
                int delay = GetTimeDelay();
                PushModel.GetInstance().OnError(e.Message + "尝试重连，连接失败，重试参考（120）=>Error");
                Console.WriteLine(e.Message + "尝试重连，连接失败=>Error时延" + delay + "毫秒");
                Thread.Sleep(delay);
            };
            websocket.OnMessage += (sender, e) =>
            {
                OnMessage(e.Data);
            };
            websocket.Log.Level = LogLevel.Error;
            websocket.ConnectAsync();
        }
        /// <summary>
        /// Events without requestType, or without listeners under that key or the catch-all key, are dropped.
        /// </summary>
        public void OnMessage(string message)
        {
            Console.WriteLine("[Push]recv"+message);
            JObject data = HttpResultConvert.ParseJObject(message);
            string eventName = HttpResultConvert.ParseString(data,"requestType");
            if (eventName == null)
            {
                return;
            }
            List<IPushObject> events = null;
            // A missing key leaves events null, which is acceptable: the catch-all list may still
            // supply listeners below.
            pushLisens.TryGetValue(eventName, out events);
            // Listeners added without a name sit under the catch-all key and get every event too.
            if (!PushModel.PUSH_DATA_ALL_PUSH.Equals(eventName) && pushLisens.TryGetValue(PushModel.PUSH_DATA_ALL_PUSH, out List<IPushObject> all)) {
                events = (events ?? new List<IPushObject>()).Concat(all).ToList();
            }
            if (events == null) {
                return;
            }
            
            foreach (IPushObject obj in events) {
                String eventNameS = obj.GetEventName();
                if (eventNameS.Equals(PushModel.PUSH_DATA_ALL_PUSH) || eventNameS.Equals(eventName)) {
                    obj.handlePushEvent(data);
                }
            }
        }

        protected string CreateSendBody(Newtonsoft.Json.Linq.JObject data)
        {
            JObject json = new JObject();
            string requestType = HttpResultConvert.ParseString(data, "requestType");
            string action = "sign";
            if (!PushModel.PUSH_LOGIN.Equals(requestType))
            {
                action = "message";
            }
            json.Add("action", action);
            json.Add("body", data.ToString());
            return json.ToString();
        }
        /// <summary>
        /// Without a requestType nothing is sent. STREAM_PUSH sends raw text; other types are
        /// wrapped by CreateSendBody or turned into HTTP calls on a background delegate.
        /// </summary>
        public void SendJobject(Newtonsoft.Json.Linq.JObject data) {
            if (data.ContainsKey("requestType") == false)
            {
                return;
            }
            string requestType = HttpResultConvert.ParseString(data, "requestType");
            if (requestType == null)
            {
                return;
            }
            // The data field is sent as-is, with no action/body wrapper.
            if ("STREAM_PUSH".Equals(requestType))
            {
                var dataObj = HttpResultConvert.ParseObject(data, "data");
                
                Console.WriteLine("STREAM_PUSH" + dataObj);
                new Action(() => {
                    int tryTime = 0;
                    // Polls once per second, at most 60 times (about a minute), and then sends on
                    // the current socket whatever the state.
                    while (PushModel.GetInstance().Status == false && tryTime < 60)
                    {
                        Thread.Sleep(1000);
                        tryTime++;
                    }

                    websocket.Send((string)dataObj);
                }).BeginInvoke(null, null);
                return;
            }
            // LOGIN, LOGOUT and CLOSE go through loadFromJson, and all other types through
            // initData, before being serialized back with ToJSON.
            PushData send = new PushData(requestType);
            switch (requestType)
            {
                case PushModel.PUSH_LOGIN: 
                case PushModel.PUSH_LOGOUT: 
                case PushModel.PUSH_CLOSE:
                    send.loadFromJson(data);
                    break;
                default:
                    send.initData(data);
                    break;
            }

            // The send body is built before the switch, but LOGIN, STREAM and the OPATE types
            // never send it on the socket.
            new Action(() => {
                string json = CreateSendBody(send.ToJSON());

                Console.WriteLine("[Push]send" + requestType);

                switch (requestType)
                {
                    case PushModel.PUSH_LOGIN:
                        // A LOGIN while signed in is dropped, so no second sign token is
                        // requested.
                        if (Status)
                        {
                            return;
                        }
                        
                        HttpHandler.execLoginInterfaceInNewProcess(delegate (int errCode, string errMsg, object obj, object handle) {

                            if (errCode == 0)
                            {
                                // On success the reply bytes are read as UTF-8 text; in the ERP
                                // environment every '-' is turned into '=' before parsing.
                                string content = Encoding.UTF8.GetString((byte[])obj, 0, ((byte[])obj).Length);
                                if (content != null && GlobalConfig.isErpEnv())
                                {
                                    content = content.Replace("-", "=");
                                }
                                JObject dataJson = JObject.Parse(content);
                                string code = HttpResultConvert.ParseString(dataJson, "code");
                                if (code == "SUCCESS")
                                {
                                    string websockServeriniData = null;
                                    // Writes the full reply text into every existing
                                    // TunnelWhiteClients entry; no keys are added.
                                    ICollection<string> keys = ClientWebInfo.GetInstance().TunnelWhiteClients.Keys;
                                    foreach (var key in keys)
                                        ClientWebInfo.GetInstance().TunnelWhiteClients[key] = content;

                                    // The token JSON is chosen in this order: data.ws_handshake,
                                    // then the top-level sign field, then the whole reply.
                                    if (dataJson.ContainsKey("data"))
                                    {
                                        JObject tmpData = (JObject)dataJson["data"];
                                        if (tmpData.ContainsKey("ws_handshake")) {
                                            websockServeriniData = tmpData["ws_handshake"].ToString();
                                        }
                                    }
                                    else if(dataJson.ContainsKey("sign"))
                                    {
                                        websockServeriniData = dataJson["sign"].ToString();
                                    }
                                    else
                                    {
                                        websockServeriniData = dataJson.ToString();
                                    }
                                    LoginSign sign = HttpResultConvert.ParseJson<LoginSign>(websockServeriniData);
                                    // Connects only when a token was found; otherwise nothing more
                                    // happens for this login.
                                    if (sign != null && sign.token!=null) {
                                        loginSign = sign.token;
                                        Connect();
                                    }
                                }
                                else
                                {
                                    // For a non-SUCCESS code, it waits 500 ms and falls back to
                                    // LoginSuccess, which connects with the loginSign already
                                    // held.
                                    Console.WriteLine("发送登陆消息非预期值返回=>ErrorRecv");
                                    Thread.Sleep(500);
                                    LoginSuccess();
                                }
                            }
                            else
                            {
                                // For a failed request, it takes the same fallback as a
                                // non-SUCCESS reply: a 500 ms wait, then LoginSuccess with the
                                // existing loginSign.
                                Console.WriteLine("发送登陆消息失败=>ErrorPost");
                                Thread.Sleep(500);
                                LoginSuccess();
                            }
                        }, data);
                        
                        break;
                    // STREAM events are not forwarded.
                    case PushModel.PUSH_STREAM:
                        break;
                    case PushModel.PUSH_OPATE:
                    case PushModel.PUSH_OPATE_INOUT:
                        // Posts the data object to the url given in the event itself; the reply is
                        // handled in the callback.
                        HttpClientSSO.GetInstance().postRequest(data["url"].ToString(), (JObject)data["data"], delegate (int errcode, string errmsg, object result, object handle)
                        {
                            if (PushModel.PUSH_OPATE_INOUT.Equals(requestType))
                            {
                                // Setting Admin also allows the close handler to reconnect the
                                // socket.
                                WindowsServerHost.GetInstance().ServerSwitch = WindowsServerHost.Status.Admin;//管控方式修改为管控
                                NetTerminalCheckForceInstall ntcfi = new NetTerminalCheckForceInstall(null);
                                ntcfi.Close();//立即检测心跳包会关闭加载窗页面
                            }
                            if (PushModel.PUSH_INOUT.Equals(requestType))
                            {
                                int resultErrCode = 0;
                                int resultCode = 0;
                                if (result == null)
                                {
                                    return;
                                }
                                if (result is JObject)
                                {
                                    JObject o = ((JObject)result);
                                    if (o.ContainsKey("errCode"))
                                    {
                                        resultErrCode = HttpResultConvert.ParseInteger(o, "errCode");
                                    }

                                    if (o.ContainsKey("code"))
                                    {
                                        int.TryParse(HttpResultConvert.ParseString(o, "code"), out resultCode);
                                    }
                                }

                                if ((resultErrCode == 1 || resultCode == 1))
                                {
                                    ClientMain.OnAssetChange();
                                    ClientWebInfo.GetInstance().SetNetControlAddress(data["url"].ToString());
                                    HttpClientSSO.GetInstance().OnNetkillStateChange(true, false, true);
                                }
                            }
                        });
                        break;
                    case PushModel.PUSH_ONSAVEPLUGIN:
                        // The event goes out on the socket first, then the plugin-save handler
                        // runs with empty arguments.
                        websocket.Send(json);
                        HttpHandler.onSavePlugin("", "");
                        break;
                    default:
                        // Every other type is sent wrapped as an action message on the current
                        // socket.
                        websocket.Send(json);
                        break;
                }
            }).BeginInvoke(null, null);
        }

        // 页面的 push 模块（PushModule）：连接状态、注册事件、发送
        public void GetConnetStatus(Action<bool> callback)
        {
            // Calls back at once with the current flag; it doesn't wait for a pending connect.
            callback(Status);
        }

        public void RegPushEvent(string eventName)
        {
            // Registers a PushData named after the event with isLisenRecv true under that event's
            // key, so OnMessage's name filter lets it through.
            AddPushLisen(eventName, new PushData(eventName, true));
        }

        /// <summary>
        /// Sends the page's data (a JSON object) with eventName as its requestType; false when not
        /// signed in. No answer comes back on this connection, so needAnswer is not waited on.
        /// </summary>
        public void SendMessage(string eventName, string data, bool needAnswer, Action<bool> callback)
        {
            bool signedIn = Status;
            if (signedIn)
            {
                // The data must be a JSON object, or Parse throws; any requestType already in it
                // is overwritten by eventName.
                JObject json = JObject.Parse(data);
                json["requestType"] = eventName;
                SendJobject(json);
            }
            callback(signedIn);
        }

        public void AddPushLisen(IPushObject obj)
        {
            this.AddPushLisen(PushModel.PUSH_DATA_ALL_PUSH, obj);
        }

        /// <summary>
        /// Keeps each object at most once per key, but the same object can also be added under
        /// other keys.
        /// </summary>
        public new void AddPushLisen(string eventName, IPushObject obj)
        {
            if (this.pushLisens.ContainsKey(eventName) == false) {
                this.pushLisens.Add(eventName, new List<IPushObject>());   
            }
            List<IPushObject> objs = pushLisens[eventName];
            if (objs.Contains(obj) == false)
            {
                objs.Add(obj);
            }

        }

        public void RemovePushLisen(IPushObject obj)
        {
            this.RemovePushLisen(PushModel.PUSH_DATA_ALL_PUSH, obj);
        }

        /// <summary>
        /// Does nothing if the key or the object is absent, and leaves an emptied list in the map.
        /// </summary>
        public new void RemovePushLisen(string eventName, IPushObject obj)
        {
            if (this.pushLisens.ContainsKey(eventName) == false)
            {
                return;
            }
            List<IPushObject> objs = pushLisens[eventName];
            if (objs.Contains(obj))
            {
                objs.Remove(obj);
            }
        }

        /// <summary>
        /// Builds the token locally by hashing userId, the fixed literal, the company id and the
        /// oauth string joined in that order, then connects without any HTTP login.
        /// </summary>
        public static void StartHeartbeat(string userId, string ccompanyid, string oauthstring)
        {
            if (PushModel.GetInstance() == null) {
                return;
            }
            string sign = userId + "1017" + ccompanyid + oauthstring;
            
            loginSign = MD5.hex_md5(sign);
            PushModel.GetInstance().LoginSuccess();
        }
        /// <summary>
        /// Builds the same hash as StartHeartbeat but sends it as a LOGIN request through
        /// SendJobject, so the token comes from the HTTP login reply. ccompanyid is left out of the
        /// JSON when null, though it still forms part of the hashed text; the method always returns
        /// true.
        /// </summary>
        private static bool Heartbeat(object userId, object ccompanyid, object oauthstring) {
            JObject loginJson = new JObject();
            loginJson.Add("requestType", PushModel.PUSH_LOGIN);
            loginJson.Add("operateid", (string)userId);
            if (ccompanyid != null)
            {
                loginJson.Add("ccompanyid", (string)ccompanyid);
            }
            string sign = userId + "1017" + ccompanyid + oauthstring;
            loginJson.Add("sign", MD5.hex_md5(sign));
            PushModel.GetInstance().SendJobject(loginJson);
            return true;
        }
        private static void AutoClearCache()
        {

        }
        private static void OnHasNewMsg()
        {
           
        }
        private static void OnHasNewPopMsg(object popMsgIds)
        {
           
        }
        private static void OnNewPlugin()
        {

        }
        public static void AddPushObserver(IPushObserver observer)
        {

        }
    }
}
