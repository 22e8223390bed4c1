// The ERP login server of the stand-in: accounts registered here ({"action":"register",…}), the login
// page /sblogin (right password, or a userToken this server issued, gives a session key "skey"), the
// login check ChkLog4PC ({"action":"ChkLog4PC","data":{username, skey | passwd}}: the account's
// details (its register_type as companyAccClassName) with "c":"1" while the skey is the account's
// latest, "c":"2" with where it logged in since when a newer login replaced it; "success":"0" for a
// wrong password), logout (ends the session of that skey), the company config (GetConfig) and the PBX
// status (IamOnline).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    public partial class VendorServer
    {
        /// <summary>
        /// Keeps accounts, each user's latest session and the issued userTokens in memory, keyed by
        /// user name, and Erp answers every action from them. Each login (sblogin, or ChkLog4PC
        /// with passwd) goes through NewSession, which replaces the user's session with a fresh
        /// skey and userToken. An older skey then gets "c":"2" with the newer session as kickOut.
        /// Logout drops the session but leaves its userToken in place for sblogin.
        /// </summary>
        private readonly Dictionary<string, JObject> accounts = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> sessions = new Dictionary<string, JObject>();
        private readonly Dictionary<string, string> userTokens = new Dictionary<string, string>();

        private JObject Erp(string path, JObject request)
        {
            JObject data = request["data"] as JObject ?? request;
            string action = path == "/sblogin" ? "sblogin" : (string)request["action"];
            string name = (string)data["username"] ?? "";
            accounts.TryGetValue(name, out JObject account);
            sessions.TryGetValue(name, out JObject session);
            switch (action)
            {
                case "register":
                    if (account != null || name == "")
                        return Fail("account exists or has no name");
                    accounts[name] = new JObject { { "username", name }, { "password", data["password"] }, { "userId", (1000 + accounts.Count).ToString() },
                        { "companyId", "c" + (1000 + accounts.Count) }, { "companyName", data["companyName"] }, { "mobile", data["mobile"] }, { "companyAccClassName", data["register_type"] } };
                    return new JObject { { "success", "1" }, { "userId", accounts[name]["userId"] } };
                case "sblogin":
                    string token = (string)data["userToken"] ?? "";
                    if (account == null || (string)account["password"] != (string)data["password"] && !(userTokens.TryGetValue(token, out string owner) && owner == name))
                        return Fail("wrong account or password");
                    return NewSession(account, data);
                case "ChkLog4PC":
                    if (data["passwd"] != null)
                        return account == null || (string)account["password"] != (string)data["passwd"] ? Fail("wrong account or password") : Details(NewSession(account, data));
                    if (session == null || (string)session["skey"] != (string)data["skey"])
                        return new JObject { { "c", "2" }, { "kickOut", session?.DeepClone() } };
                    return Details(session);
                case "logout":
                    if (session == null || (string)session["skey"] != (string)request["skey"])
                        return Fail("no session with this key");
                    sessions.Remove(name);
                    return new JObject { { "success", "1" } };
                case "GetConfig":
                    return new JObject { { "success", "1" }, { "body", new JObject { { "companyId", data["companyId"] }, { "limits", new JObject() } } } };
                case "IamOnline":
                    return new JObject { { "success", "1" }, { "status", data["status"] } };
            }
            return Fail("unknown action " + action);
        }

        private JObject NewSession(JObject account, JObject login)
        {
            var session = (JObject)account.DeepClone();
            session.Remove("password");
            session["skey"] = Guid.NewGuid().ToString("N");
            session["userToken"] = Guid.NewGuid().ToString("N");
            session["login_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            session["login_ip"] = "127.0.0.1";
            session["devicePcName"] = login["pcname"];
            session["success"] = "1";
            sessions[(string)account["username"]] = session;
            userTokens[(string)session["userToken"]] = (string)account["username"];
            return session;
        }

        private static JObject Details(JObject session)
        {
            var details = (JObject)session.DeepClone();
            details["c"] = "1";
            return details;
        }

        private static JObject Fail(string msg)
        {
            return new JObject { { "success", "0" }, { "msg", msg } };
        }
    }
}
