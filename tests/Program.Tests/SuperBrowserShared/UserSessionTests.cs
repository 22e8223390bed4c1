/*
 * Logs users in and out through the static UserModel against the vendor server, and checks that
 * PushModel signs in to the push server and delivers what it pushes. The Servers fixture writes a
 * config naming both servers, points Global.CONFIGPATH at it, registers the observers and installs
 * itself as the notice helper, so observer events and notices land in its two queues. Each test
 * logs in a user with its own name through LogIn, which stores the reply so the test's Dispose
 * logs it out; the constructor drains events and notices left by earlier tests. WaitSignedIn polls
 * the push server's view of a user until it matches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Config;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Push;
using SuperBrowserShared.Model.Push.Data;
using SuperBrowserShared.Native;
using SuperBrowserShared.Network;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // Users log in against the vendor stand-in (ERP login on /sblogin and /erp) and the push client
    // signs in to the push stand-in; the config folder names both (COMM, PUSH). The observers are
    // registered as Entrance registers them; notices are read where they reach the program's notice
    // helper (NativeIMP.NoticeHelper, NoticeClientModel in Entrance, whose pipe to the popup is tested
    // in NoticeClientModelTests). The session, the push client and the helper are static, so this
    // runs in the notice hub tests' collection (not in parallel).
    [Collection("NoticeHubTests")]
    public class UserSessionTests : IClassFixture<UserSessionTests.Servers>, IDisposable
    {
        /// <summary>
        /// Acts as user observer, recording each event as a string, and as notice helper,
        /// collecting every notice; its app start and stop methods do nothing.
        /// </summary>
        public class Servers : IUserObserver, INoticeHelper, IDisposable
        {
            public readonly VendorServer.VendorServer Vendor = new VendorServer.VendorServer(FreePort());
            public readonly PushServer.PushServer Push = new PushServer.PushServer(FreePort());
            public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
            public readonly BlockingCollection<global::NoticeShared.NoticeInfo> Notices = new BlockingCollection<global::NoticeShared.NoticeInfo>();
            private readonly string dir = Path.Combine(Path.GetTempPath(), "session_" + Guid.NewGuid().ToString("N"));

            public Servers()
            {
                Directory.CreateDirectory(dir);
                // The config's API_URL_PRE_CONFIG names the vendor server as COMM and the push
                // server as PUSH, and it is in place before ServerApiConfig.Init runs.
                File.WriteAllText(Path.Combine(dir, "sysconfig.cfg"), "{\"API_URL_PRE_CONFIG\":{\"COMM\":\"" + Vendor.Url + "\",\"PUSH\":\"" + Push.Url + "\"}}");
                Global.CONFIGPATH = dir;
                ServerApiConfig.Init();
                // This fixture is added first so the login event is queued here; PushModel is
                // added as an observer because the push sign-in follows a login.
                UserModel.AddUserObserver(this);
                UserModel.AddUserObserver(PushModel.GetInstance());
                UserModel.AddUserObserver(new TodoNotice());
                UserModel.AddUserObserver(new SuperBrowser.Model.SensorsAnalysisModel());
                // NomalNotice handles pushed notices, and the notices it produces reach Send below
                // through the notice helper set next.
                PushModel.GetInstance().AddPushLisen(PushModel.PUSH_NOTICE, new NomalNotice());
                global::SuperBrowserShared.UI.MainWindow.ForcePopupWindow = new global::SuperBrowserShared.UI.ForcePopupWindow();
                NativeIMP.SetNoticeHelper(this);
            }

            /// <summary>
            /// Binds port 0 to get a free port from the system, then releases it for the server to
            /// take.
            /// </summary>
            private static int FreePort()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            public void OnLogin(JObject result) => Events.Add("login " + result["userId"]);
            /// <summary>
            /// The id passed here is the user name, so the tests expect, for example, "prelogout
            /// ann NormalExit".
            /// </summary>
            public void OnPreLogout(string userId, string info) => Events.Add("prelogout " + userId + " " + info);
            public void OnLogout(string userId, string type, string msg) => Events.Add("logout " + userId + " " + msg);
            /// <summary>
            /// Each notice is queued as it arrives; the retry count is not used.
            /// </summary>
            public void Send(global::NoticeShared.NoticeInfo info, int trytime = 5) => Notices.Add(info);
            public void Start() { }
            public void Stop() { }
            public bool StartApp(string appName, string clientPipeName, int type) => true;
            public void StopApp(string appName) { }

            public void Dispose()
            {
                UserModel.RemoveUserObserver(this);
                Push.Dispose();
                Vendor.Dispose();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Shared with the whole class and built once by xUnit, so anything registered or logged in
        /// can carry over between tests.
        /// </summary>
        private readonly Servers servers;
        /// <summary>
        /// The last login reply, which Dispose logs out; tests that log out themselves set it to
        /// null first so the session is not logged out twice.
        /// </summary>
        private JObject session;

        /// <summary>
        /// xUnit makes a new instance for each test, so this drain runs before every test and keeps
        /// earlier events and notices out of its asserts.
        /// </summary>
        public UserSessionTests(Servers servers)
        {
            this.servers = servers;
            while (servers.Events.TryTake(out _)) { }
            while (servers.Notices.TryTake(out _)) { }
        }

        // Each test's user logs out at its end, so that the next login starts the push client again.
        public void Dispose()
        {
            if (session != null)
                UserModel.Logout(session, false, out _, UserModel.PRE_LOG_OUT_REASON_NORMAL_EXIT);
        }

        private static JObject Account(string name, string password) => new JObject { { "username", name }, { "password", password } };

        // Registers the user and logs in as the login window does: the login page's reply completes the login.
        private JObject LogIn(string name)
        {
            // The register form needs each listed key, all empty, then the account type "pro" and
            // mobile "555-<name>", which show up later in SensorsAnalysisModel.Properties.
            var form = Account(name, "pw-" + name);
            foreach (var key in new[] { "mobile", "phone", "qq", "email", "companyName", "register_type", "group_tel", "balance_acc_name", "balance_acc_no",
                "customerSource", "sourceImports", "imsService", "introMobile", "regIp", "user_name", "referrer", "is_atfirst", "is_saas_pro" })
                form[key] = "";
            (form["register_type"], form["mobile"]) = ("pro", "555-" + name);
            // Names differ from test to test because the vendor server, and the accounts it holds,
            // last for the whole class.
            Assert.Equal("1", (string)UserModel.Register(form, out _)["success"]);
            // Login returns the reply and a completion callback; calling it with that reply
            // finishes the login and notifies the observers.
            JObject reply = UserModel.Login(Account(name, "pw-" + name), out _, out Action<JObject> complete);
            complete(reply);
            return session = reply;
        }

        private void WaitSignedIn(string userId, bool signedIn)
        {
            // Polls for up to 100 × 100 ms = 10 s, then asserts the final state.
            for (int i = 0; i < 100 && servers.Push.IsSignedIn(userId) != signedIn; i++)
                Thread.Sleep(100);
            Assert.Equal(signedIn, servers.Push.IsSignedIn(userId));
        }

        [Fact]
        public void LoginTellsObservers_AndPushSignsInWithTheIssuedToken_LogoutClosesIt()
        {
            JObject reply = LogIn("ann");
            string userId = (string)reply["userId"];

            Assert.True(servers.Events.TryTake(out string login, 5000));
            Assert.Equal("login " + userId, login);
            Assert.Equal("ann", UserModel.UserName);
            var statistics = SuperBrowser.Model.SensorsAnalysisModel.Properties;
            Assert.Equal(new[] { "pro", "555-ann" }, new[] { statistics.syleza_account_type, statistics.syleza_phone_number });
            WaitSignedIn(userId, true);
            Assert.True(PushModel.GetInstance().Status);

            // Cleared because this test logs out itself.
            session = null;
            Assert.Equal("1", (string)UserModel.Logout(reply, false, out _, UserModel.PRE_LOG_OUT_REASON_NORMAL_EXIT)["success"]);
            Assert.True(servers.Events.TryTake(out string preLogout, 5000));
            Assert.Equal("prelogout ann NormalExit", preLogout);
            Assert.True(servers.Events.TryTake(out string logout, 5000));
            Assert.StartsWith("logout ann", logout);
            // Logging out clears the statistics properties set at login.
            Assert.Null(statistics.syleza_account_type);
            WaitSignedIn(userId, false);
            // Waits 3 s more to show no reconnect signs the user in again after logout.
            Thread.Sleep(3000);
            Assert.False(servers.Push.IsSignedIn(userId));
        }

        [Fact]
        public void PushedNoticeAndReminder_ReachTheNoticeHelper()
        {
            string userId = (string)LogIn("bob")["userId"];
            WaitSignedIn(userId, true);
            // a listener added without a name gets every event as well
            var seen = new BlockingCollection<string>();
            // PUSH_DATA_ALL_PUSH makes this listener receive every pushed event, whatever its
            // request type.
            var catchAll = new PushData(PushModel.PUSH_DATA_ALL_PUSH, data => seen.Add((string)data["id"]));
            PushModel.GetInstance().AddPushLisen(catchAll);

            servers.Push.Push(userId, new JObject { { "requestType", PushModel.PUSH_NOTICE }, { "id", "n1" }, { "title", "Hello" }, { "content", "<b>Sale</b> today" } });
            Assert.True(servers.Notices.TryTake(out var notice, 10000));
            // The notice's HTML content arrives with its tags removed, "<b>Sale</b> today"
            // becoming "Sale today", as an Information notice.
            Assert.Equal(new object[] { "n1", "Sale today", global::NoticeShared.MessageType.Information }, new object[] { notice.MessageId, notice.Content, notice.NoticeType });
            // Removed before checking seen; the id is already queued by then.
            PushModel.GetInstance().RemovePushLisen(catchAll);
            Assert.True(seen.TryTake(out string seenId, 5000));
            Assert.Equal("n1", seenId);

            // Reminders of each kind (task, robot, other) carry plain text: the popup gets them as Information
            // notices (an empty card and the title), not as to-do cards, whose JSON content they lack.
            servers.Push.Push(userId, new JObject { { "requestType", PushModel.PUSH_TODO }, { "type", "pop_Task" }, { "id", "t1" }, { "title", "Task" }, { "content", "call back" }, { "taskid", "42" } });
            servers.Push.Push(userId, new JObject { { "requestType", PushModel.PUSH_TODO }, { "type", "ant_robotPush" }, { "id", "t2" }, { "title", "Robot" }, { "content", new JObject { { "postContent", "posted" }, { "allowExtract", "false" } } } });
            servers.Push.Push(userId, new JObject { { "requestType", PushModel.PUSH_TODO }, { "type", "remind" }, { "id", "t3" }, { "title", "Remind" }, { "content", "due" }, { "taskid", "43" } });
            // The three reminders may arrive in any order, so they are compared as sorted strings.
            var reminders = new List<global::NoticeShared.NoticeInfo>();
            for (int i = 0; i < 3; i++)
            {
                Assert.True(servers.Notices.TryTake(out var reminder, 15000));
                reminders.Add(reminder);
            }
            Assert.Equal(new[] { "t1 call back Information", "t2 posted Information", "t3 due Information" },
                reminders.Select(r => $"{r.MessageId} {r.Content} {r.NoticeType}").OrderBy(r => r));
            // The task reminder's action ends with its taskid as "value=42".
            Assert.EndsWith("value=42", reminders.Find(r => r.MessageId == "t1").Action);
        }

        // A page's push module, called through the browser host stand-in, answers the connection's
        // state and sends through the signed-in connection; after the logout it sends nothing.
        [Fact]
        public void PushModule_SendsThroughTheSignedInConnection()
        {
            var host = new CefHost.ModuleHost();
            host.Register(new global::SuperBrowserShared.Modules.PushModule());
            JObject reply = LogIn("gus");
            string userId = (string)reply["userId"];
            WaitSignedIn(userId, true);

            // The module is registered under the name "push"; its replies carry connected and
            // sended flags.
            Assert.True((bool)host.Call("push", "GetConnetStatus", "[]").Value["connected"]);
            Assert.True((bool)host.Call("push", "PushData", "[\"BROWSER_OPEN\", {\"browserid\":\"b7\"}]").Value["sended"]);
            JObject got = null;
            // Polls for up to 5 s, locking on the push server while reading its received list.
            for (int i = 0; i < 50 && got == null; i++, Thread.Sleep(100))
                lock (servers.Push)
                    got = servers.Push.Received.Find(m => (string)m["browserid"] == "b7");
            // The null-conditional lets a missing message fail as a value mismatch rather than an
            // exception.
            Assert.Equal("BROWSER_OPEN", (string)got?["requestType"]);

            session = null;
            UserModel.Logout(reply, false, out _, UserModel.PRE_LOG_OUT_REASON_NORMAL_EXIT);
            // After the logout the module reports no connection and refuses to send.
            Assert.False((bool)host.Call("push", "GetConnetStatus", "[]").Value["connected"]);
            Assert.False((bool)host.Call("push", "PushData", "[\"BROWSER_OPEN\", {\"browserid\":\"b8\"}]").Value["sended"]);
        }

        [Fact]
        public void DroppedPushConnection_SignsInAgain()
        {
            JObject reply = LogIn("cid");
            string userId = (string)reply["userId"];
            WaitSignedIn(userId, true);

            // Drop closes the user's connection from the server side; the client then reconnects,
            // which makes the second sign-in counted below.
            servers.Push.Drop(userId);
            WaitSignedIn(userId, false);

            WaitSignedIn(userId, true);
            Assert.Equal(2, servers.Push.SignIns.FindAll(id => id == userId).Count);

            // outside Admin mode a dropped channel is not reopened by itself: it reads as down, and a later login opens it
            var host = global::SuperBrowserShared.UI.popmsg.WindowsServerHost.GetInstance();
            // With the switch set to None a dropped channel stays down, and Admin is restored in
            // finally.
            host.ServerSwitch = global::SuperBrowserShared.UI.popmsg.WindowsServerHost.Status.None;
            try
            {
                servers.Push.Drop(userId);
                WaitSignedIn(userId, false);
                for (int i = 0; i < 50 && PushModel.GetInstance().Status; i++)
                    Thread.Sleep(100);
                Assert.False(PushModel.GetInstance().Status);
                // Calling OnLogin directly reopens the channel, which is the third sign-in.
                PushModel.GetInstance().OnLogin(reply);
                WaitSignedIn(userId, true);
                Thread.Sleep(1500); // the close handler's reconnect delay ends while the mode is still None
            }
            finally
            {
                host.ServerSwitch = global::SuperBrowserShared.UI.popmsg.WindowsServerHost.Status.Admin;
            }
            // Three sign-ins: the login, the automatic reconnect, and the OnLogin call; no fourth
            // came from the close handler's delayed reconnect.
            Assert.Equal(3, servers.Push.SignIns.FindAll(id => id == userId).Count);

            // a login while a dropped connection waits to reconnect: the socket it replaces starts no second connection,
            // so a pushed notice comes once
            servers.Push.Drop(userId);
            // Waits up to 100 × 20 ms = 2 s for the drop to register, so the login below lands
            // while the reconnect is still pending.
            for (int i = 0; i < 100 && PushModel.GetInstance().Status; i++)
                Thread.Sleep(20);
            PushModel.GetInstance().OnLogin(reply);
            WaitSignedIn(userId, true);
            // Gives any pending reconnect time to fire before the notice is pushed.
            Thread.Sleep(3000);
            var got = new BlockingCollection<string>();
            var listener = new PushData(PushModel.PUSH_NOTICE, data => got.Add((string)data["id"]));
            PushModel.GetInstance().AddPushLisen(PushModel.PUSH_NOTICE, listener);
            servers.Push.Push(userId, new JObject { { "requestType", PushModel.PUSH_NOTICE }, { "id", "n9" }, { "title", "Once" }, { "content", "once" } });
            Assert.True(got.TryTake(out _, 10000));
            // One delivery within 10 s and none in the next 2 s shows a single live connection.
            Assert.False(got.TryTake(out _, 2000));
            PushModel.GetInstance().RemovePushLisen(PushModel.PUSH_NOTICE, listener);
        }

        // A completed login is saved (Config/login.cfg); the auto-login sends it again, signing in with
        // the token the server issued, and the company config comes from the server.
        [Fact]
        public void AutoLoginSendsTheSavedLogin_AndCompanyConfigIsFetched()
        {
            string token = (string)LogIn("fay")["userToken"];

            // The auto-login resends the saved login; FindLast takes the newest /sblogin request
            // carrying this login's token, polled for up to 5 s.
            UserModel.LoginWithLoginInfo();
            JToken autoLogin = null;
            for (int i = 0; i < 50 && autoLogin == null; i++, Thread.Sleep(100))
                lock (servers.Vendor)
                    autoLogin = servers.Vendor.Received.FindLast(r => r.Key == "/sblogin" && (string)r.Value["userToken"] == token).Value;
            Assert.Equal("fay", (string)autoLogin?["username"]);

            // The company config fetched from the server names the same company the login set.
            Assert.Equal(UserModel.CompanyId, (string)UserModel.GetCompanyConfig(false)["body"]["companyId"]);
        }

        [Fact]
        public void WrongPassword_IsRefused()
        {
            // Logging in first creates the account, so the next attempt fails only on the wrong
            // password.
            LogIn("dan");
            while (servers.Events.TryTake(out _)) { }

            JObject reply = UserModel.Login(Account("dan", "nope"), out _, out _);
            Assert.Equal("0", (string)reply["success"]);
            // The driver-login check also fails, reporting "false" as its status code.
            Assert.False(UserModel.CheckDriverLogin(Account("dan", "nope"), out string statusCode, out _, out _));
            Assert.Equal("false", statusCode);
            // A refused login must notify no observer.
            Assert.False(servers.Events.TryTake(out _, 500));
        }

        [Fact]
        public void LoginReplacedElsewhere_LogsTheSessionOut()
        {
            LogIn("eve");
            while (servers.Events.TryTake(out _)) { }
            // A second login for the same account is made before the first is completed;
            // completing the first afterwards must end in a logout with reason "Overdue" and the
            // logged-elsewhere message.
            JObject first = UserModel.Login(Account("eve", "pw-eve"), out _, out Action<JObject> completeFirst);
            UserModel.Login(Account("eve", "pw-eve"), out _, out _);

            completeFirst(first);

            Assert.True(servers.Events.TryTake(out string preLogout, 5000));
            Assert.Equal("prelogout eve Overdue", preLogout);
            Assert.True(servers.Events.TryTake(out string logout, 5000));
            Assert.Equal("logout eve " + UserModel.INFORM_ACCOUNT_LOGGED_ELSEWHERE, logout);
        }
    }
}
