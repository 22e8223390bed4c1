/*
 * Holds the signed-in user's session in static fields and drives the account flows against the ERP
 * and login servers: registration, login, driver login, logout and company configuration. Login
 * posts the user's data with the device id and MAC, and a response handler records the reply and
 * tells the login window the sign-in screen ended. A returned action later verifies the session
 * with ChkLog4PC, handles a kick-out and calls OnLogin. OnLogin copies the reply into the
 * properties and into a UserInfo for GlobalProperties, caches it, and informs the registered
 * IUserObserver instances. The observer list and Clear share sLoginLock; observers are notified
 * from a copy of the list, and OnPreLogout and OnLogout hold the lock while they notify.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Configuration;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserCommonShared.LoggerManage;
using SuperBrowserCommonShared.Managers;
using SuperBrowserCommonShared.Networks;
using SuperBrowserCommonShared.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.Management;
using SuperBrowserCommonShared;
using static SuperBrowserCommonShared.PassLogger;
using static SuperBrowserCommonShared.Helpers.LastErrorHelper;
using SuperBrowserShared.Model;
using static SuperBrowserCommonShared.Helpers.ErpMasterHelper;
using SuperBrowserCommonShared.Services;
using static SuperBrowserCommonShared.Services.WindowActionService;
using static SuperBrowserCommonShared.Managers.SBWindowFactory;
using SuperBrowserCommonShared.Extention;
using WinSuperBrowserShared.Util;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// All state is static, so the process holds one session at a time. Setters are private, so
    /// only this class changes the login fields; IsWebRTC and IsOnline are the two properties with
    /// public setters.
    /// </summary>
    public static class UserModel
    {
        public static readonly string TAG = nameof(UserModel);

        /// <summary>
        /// Registered observers, read and written only under sLoginLock. Notification walks copies
        /// from GetLoginObserverList, so an observer can add or remove itself during a callback
        /// without breaking the enumeration.
        /// </summary>
        private static readonly List<IUserObserver> sLoginObserverList = new List<IUserObserver>();
        /// <summary>
        /// Guards the observer list and the field resets in Clear. A C# lock is reentrant, so a
        /// callback made while the lock is held may call AddUserObserver or RemoveUserObserver on
        /// the same thread, while another thread doing so waits until notification finishes.
        /// </summary>
        private static readonly object sLoginLock = new object();

        /// <summary>
        /// Cached reply of the last successful driver login. CheckDriverLogin compares its
        /// username, companyId and login_time with new requests, and DriverLogout and Clear reset
        /// it to null.
        /// </summary>
        private static JObject sDriverLogin = null;
        /// <summary>
        /// Cached company configuration. GetCompanyConfig fetches it once and reuses it unless it
        /// is called with us_cache false.
        /// </summary>
        private static JObject companyConfig = null;

        #region Login info private
        private static string checkIpRules;
        /// <summary>
        /// User id that marks the signed-out guest state; sUserId starts with it and IsGuest
        /// compares against it.
        /// </summary>
        public static string GUEST_USER_ID = "7777";

        private static string sOAuthString = "";
        public static string OAuthString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sOAuthString; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sOAuthString = value; }
        }
        private static string sMachineString = "";
        public static string MachineString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sMachineString; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sMachineString = value; }
        }
        private static string sMachineName = "";
        public static string MachineName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sMachineName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sMachineName = value; }
        }
        /// <summary>
        /// Starts as the guest id, so IsGuest is true before any login. OnLogin overwrites it with
        /// the reply's userId, and Clear sets it to an empty string rather than back to the guest
        /// id.
        /// </summary>
        private static string sUserId = GUEST_USER_ID;
        public static string UserId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sUserId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sUserId = value; }
        }

        private static string sUserName = "";
        public static string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sUserName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sUserName = value; }
        }

        private static string sCompanyId = "";
        public static string CompanyId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sCompanyId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sCompanyId = value; }
        }

        private static string sCompanyName = "";
        public static string CompanyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sCompanyName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sCompanyName = value; }
        }

        private static string sLastLoginTime = "";
        public static string LastLoginTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sLastLoginTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sLastLoginTime = value; }
        }

        /// <summary>
        /// OnLogin sets this from the reply's blackWhitelist only when that key is present;
        /// otherwise the previous value stays.
        /// </summary>
        private static int sIsBlacklistWhitelist = 0;
        public static int IsBlacklistWhitelist
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsBlacklistWhitelist; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sIsBlacklistWhitelist = value; }
        }

        private static string sAppToken;
        public static string AppToken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sAppToken; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sAppToken = value; }
        }
        private static string sBrowserUserToken;
        public static string BrowserUserToken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sBrowserUserToken; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sBrowserUserToken = value; }
        }

        private static string sLoginIp;
        public static string LoginIp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sLoginIp; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sLoginIp = value; }
        }

        private static bool sIsGroupAccount;
        public static bool IsGroupAccount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sIsGroupAccount = value; }
        }

        private static string sSipKey;
        public static string SipKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sSipKey; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sSipKey = value; }
        }
        private static string sErpMode = "";
        public static string ErpMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sErpMode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sErpMode = value; }
        }

        private static bool sIsSyleZaCRM = false;
        public static bool IsSyleZaCRM
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsSyleZaCRM; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sIsSyleZaCRM = value; }
        }

        private static bool sIsStaff = true;
        public static bool IsStaff
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsStaff; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sIsStaff = value; }
        }

        private static bool sIsBoss = false;
        public static bool IsBoss
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsBoss; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sIsBoss = value; }
        }
        private static bool sIsEnableF12 = false;
        public static bool isEnableF12
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsEnableF12; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sIsEnableF12 = value; }
        }
        private static bool sIsDevops = false;
        public static bool isDevops
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsDevops; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sIsDevops = value; }
        }
        /// <summary>
        /// LogoutReport reads this to choose between the active-stop and the plain stop PBX status.
        /// </summary>
        private static bool sIsWebRTC;
        public static bool IsWebRTC
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsWebRTC; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sIsWebRTC = value; }
        }

        /// <summary>
        /// True only while UserId equals GUEST_USER_ID. That holds from startup until OnLogin sets
        /// a real id; after Clear, UserId is empty, so this reads false.
        /// </summary>
        public static bool IsGuest
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (UserId == GUEST_USER_ID)
                    return true;
                else
                    return false;
            }
        }

        private static string sDeviceId;
        public static string DeviceId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sDeviceId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { sDeviceId = value; }
        }

        /// <summary>
        /// Starts true. CheckNoNetwork returns this value, so setting it false makes
        /// GetCompanyConfig return null whenever it needs a fresh copy.
        /// </summary>
        private static bool sIsOnline = true;
        public static bool IsOnline
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sIsOnline; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sIsOnline = value; }
        }

        public static string CheckIpRules
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return checkIpRules;
            }
        }
        #endregion

        #region User Observer

        /// <summary>
        /// Adds the observer once: a second call with an instance that List.Contains finds equal is
        /// ignored. Running under sLoginLock keeps it from interleaving with a notification
        /// snapshot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddUserObserver(IUserObserver observer)
        {
            lock (sLoginLock)
            {
                if (sLoginObserverList.Contains(observer))
                    return;

                sLoginObserverList.Add(observer);
                return;
            }
        }

        /// <summary>
        /// Removes the first matching entry; removing an observer that was never added does
        /// nothing. An observer already copied into a snapshot by OnLogin may still receive that
        /// notification.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveUserObserver(IUserObserver observer)
        {
            lock (sLoginLock)
            {
                sLoginObserverList.Remove(observer);
                return;
            }
        }
        #endregion

        #region Server Operation

        /// <summary>
        /// Registers an account on the ERP server and returns its JSON reply. It returns a JObject
        /// with an Error entry holding the raw text when the reply has no '{', or null when
        /// anything throws. Every key read with data[...] without a ContainsKey check must be
        /// present: a missing one gives a null token, ToString throws, and statusCode holds the
        /// exception text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject Register(JObject data, out string statusCode)
        {
            JObject jObj = null;

            try
            {
                // The request keys use the server's names, and several differ from the input keys:
                // mobileCountryCode becomes mobile_country_code, country_code becomes countryCode,
                // and loginPage becomes login_page.
                Hashtable param = new Hashtable();
                param["action"] = "register";
                param["apiVersion"] = SwitchConfigManager.API_VER;
                param["username"] = data["username"].ToString();
                param["password"] = data["password"].ToString();
                param["mobile"] = data["mobile"].ToString();
                param["phone"] = data["phone"].ToString();
                param["qq"] = data["qq"].ToString();
                param["email"] = data["email"].ToString();
                param["companyName"] = data["companyName"].ToString();
                param["register_type"] = data["register_type"].ToString();
                param["group_tel"] = data["group_tel"].ToString();
                param["balance_acc_name"] = data["balance_acc_name"].ToString();
                param["balance_acc_no"] = data["balance_acc_no"].ToString();
                param["customerSource"] = data["customerSource"].ToString();
                param["sourceImports"] = data["sourceImports"].ToString();
                param["imsService"] = data["imsService"].ToString();
                param["introMobile"] = data["introMobile"].ToString();
                param["regIp"] = data["regIp"].ToString();
                param["user_name"] = data["user_name"].ToString();
                param["referrer"] = data["referrer"].ToString();

                // Optional fields are copied only when present, so the request leaves them out
                // rather than sending empty values.
                if (data.ContainsKey("adv"))
                {
                    param["adv"] = data["adv"].ToString();
                }

                if (data.ContainsKey("isAdvEvent"))
                {
                    param["isAdvEvent"] = data["isAdvEvent"].ToString();
                }

                if (data.ContainsKey("isDeal"))
                {
                    param["isDeal"] = data["isDeal"].ToString();
                }

                if (data.ContainsKey("mobileCountryCode"))
                {
                    param["mobile_country_code"] = data["mobileCountryCode"].ToString();
                }
                if (data.ContainsKey("country_code"))
                {
                    param["countryCode"] = data["country_code"].ToString();
                }
                //以下为数据看板的新埋点
                if (data.ContainsKey("utm"))
                {
                    param["utm"] = data["utm"].ToString();
                }
                if (data.ContainsKey("loginPage"))
                {
                    param["login_page"] = data["loginPage"].ToString();
                }
                if (data.ContainsKey("channel"))
                {
                    param["channel"] = data["channel"].ToString();
                }
                // Defaults the mobile country code to 1 when none was supplied and the mobile
                // number has 10 or 11 characters. For example, mobile "5551234567" (length 10)
                // sends mobile_country_code 1, while a 9-character number sends no code. The
                // mobile key is set above, so its ContainsKey test passes.
                if (!param.ContainsKey("mobile_country_code") && param.ContainsKey("mobile") && (param["mobile"]?.ToString()?.Length == 11 || param["mobile"]?.ToString()?.Length == 10))
                {
                    param["mobile_country_code"] = 1;
                }
                param["is_atfirst"] = data["is_atfirst"].ToString();
                param["is_saas_pro"] = data["is_saas_pro"].ToString();

                // statusCode comes from this call, while content is the body that is parsed below.
                ErpMasterHelper.GetResultFromErpServer("POST", param, out statusCode, out string content);

                // Replies may carry text before the JSON, so parsing starts at the first '{'; for
                // example, ok{"code":0} parses as {"code":0}. Text with no brace is wrapped as
                // {"Error": text}.
                if (content.Contains("{"))
                {
                    jObj = JObject.Parse(content.Substring(content.IndexOf("{", StringComparison.OrdinalIgnoreCase)));
                }
                else
                {
                    try
                    {
                        if (jObj == null)
                        {
                            jObj = new JObject();
                        }
                        jObj.Add("Error", content);
                    }
                    catch (Exception e)
                    {
                        LastErrorHelper.StoreLastInfo(nameof(ErpMasterHelper), LastInfoType.NORMAL, 40320, e.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends here, including a missing input key or an unparsable reply
                // after the brace. The caller sees a null result and the exception text as
                // statusCode.
                LogUtils.Warning(TAG + "_Register", ex.ToString());

                statusCode = ex.ToString();
            }

            return jObj;
        }

        /// <summary>
        /// Discards the completion action, so only the login post and its response handler run. The
        /// ChkLog4PC check and OnLogin run only when a caller invokes the action from the
        /// three-argument overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject Login(JObject data, out string statusCode)
        {
            return Login(data, out statusCode, out Action<JObject> action);
        }

        /// <summary>
        /// Reads saved login info from LoginConfig. Returns null when that throws, otherwise
        /// whatever LoginConfig returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject GetAutoLoginInfo()
        {
            try
            {
                var result = LoginConfig.GetLoginInfo();
                return result;
            }
            catch (Exception ex)
            {
                LogUtils.Error(TAG, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns at once; the work runs on the thread pool. With saved login info it starts a
        /// login with that data through the two-argument overload; otherwise it only loads the
        /// company configuration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoginWithLoginInfo()
        {
            ThreadManager.PostTaskToThreadPool(nameof(LoginWithLoginInfo),
                () =>
                {
                    var info = GetAutoLoginInfo();
                    if (info != null)
                    {
                        Login(info, out _);
                    }
                    else
                    {
                        GetCompanyConfig();
                    }
                });
        }

        /// <summary>
        /// Returns the company configuration, fetching it when nothing is cached or when us_cache
        /// is false. A fresh copy is fetched only when CheckNoNetwork returns true; otherwise the
        /// method logs and returns null without touching the cache. The limit settings are
        /// reapplied from the result on each call that does not throw, whether the configuration
        /// was cached or not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject GetCompanyConfig(bool us_cache = true)
        {
            try
            {
                if (companyConfig == null || !us_cache && companyConfig != null)
                {
                    if (!CheckNoNetwork())
                    {
                        LogUtils.Error(TAG, "Get company config fail.");
                        return null;
                    }

                    companyConfig = Networks.ErpGetConfig.GetCompanyConfig();

                    // Only a reply shaped {"body":{"voip":{...}}} updates the device's VoIP
                    // settings; other replies are cached as they are.
                    if (companyConfig != null && companyConfig.ContainsKey("body") && companyConfig["body"].GetJObject().ContainsKey("voip"))
                    {
                        DeviceConfig.UpdateCompanyVoipInfo(companyConfig["body"].GetJObject()["voip"].GetJObject());
                    }
                }

                PublicConfigLimits.SetLimitConfig(companyConfig);
                PublicConfigLimits.SetCodeAuthLimitConfig();

                return companyConfig;
            }
            catch (Exception e)
            {
                // On an exception the cache keeps whatever was assigned before the failure, and
                // that value is returned: the old copy if the fetch itself threw.
                LogUtils.Error(TAG, e.Message);
                return companyConfig;
            }
        }
        #endregion

        /// <summary>
        /// Starts a login: adds the device id and MAC to data, posts it to the login URL, and hands
        /// the parsed reply to a handler that stores it as result. The out action completes the
        /// session and must be invoked by the caller with the login data; it verifies with
        /// ChkLog4PC, handles a kick-out, then calls OnLogin. The returned JObject is non-null only
        /// if the post's callback has already run when the post call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject Login(JObject data, out string statusCode, out Action<JObject> action)
        {
            JObject result = null;
            Action<JObject> action1 = null;
            // Response handler. It stores the reply in the captured result, writes the login pass
            // logs, and posts LOGIN_SCREEN_END with the reply's scenePack and appSceneId. A
            // failure in the second log is caught, so the window message is still sent.
            Action<JObject> action2 = delegate (JObject rtn_data)
            {
                result = rtn_data;
                using (var writer = new PassLogger(PassLogTypeEnum.Login))
                {
                    writer.Writer("Send Login PostData");
                }
                try
                {
                    string userName = rtn_data.ContainsKey("username") ? rtn_data["username"].ToString() : "";
                    // The log is attributed to the reply's username, or to the current UserId when
                    // the reply has none.
                    using (var writer = new PassLogger(PassLogTypeEnum.User, data: userName == "" ? UserModel.UserId : userName, userActionType: SbCommonReq4Log.UserActionType.USER_LOGIN))
                    {
                        writer.Writer($"Send Login PostData [username={userName},companyId={rtn_data["companyId"].GetString()},UserId={UserModel.UserId}]");
                    }
                }
                catch (Exception e)
                {
                    LogUtils.Error(TAG, "Login.action2:" + e.ToString());
                }
                new SBWindowMessage(SBWindowEnum.LOGIN, SBWindowMessageContent.Create(SBWindowMessageAction.LOGIN_SCREEN_END,
                        new WindowScreenEndInfo(rtn_data["scenePack"].GetString(), rtn_data["appSceneId"].GetString(), ScreenEndType.CodeOrPwd), new Hashtable()
                        {
                            { SBWindowMessageContentInfo.INFO_MESSAGE_KEY_WINDOW_SCREEN_ENH_MSG, "login"}
                        })).Send();
            };
            // Captured by the completion action and passed to OnLogin, which hands it to observers
            // as the ERP mode and encrypts it in its finally block.
            object erpMode = null;
            // Completion action. Its data argument, normally the login reply, loses its display
            // and campaign fields and gains the device model. It is then sent to ChkLog4PC, and
            // the raw reply string becomes requestKey.
            action = delegate (JObject data)
            {
                data.Remove("appSceneId");
                data.Remove("scenePack");
                data.Remove("adv");
                data.Remove("taskSystemOn");
                data.Remove("isNewStyleVideoOn");
                data.Remove("newZaltAt");
                data.Remove("newZaltStart");
                data.Remove("newZaltEnd");
                data.Remove("newZaltPackages");
                data.Remove("newZaltTitle");
                data.Remove("newZaltContent");
                data.Remove("newZaltMsg");
                data.Remove("delayPushOn");
                data.Remove("delayPushTimeOn");
                //登录信息是提交用户的手机型号
                data["deviceModel"] = DeviceInfo.DeviceInfoHelper.ComputerModelEnName;
                // Set to an empty string on this path, so OnLogin receives an empty ERP mode.
                erpMode = "";
                using (var writer = new PassLogger(PassLogTypeEnum.Login))
                {
                    writer.Writer("Login Ipost :" + erpMode);
                }
                try
                {
                    using (var writer = new PassLogger(PassLogTypeEnum.User, data: UserModel.UserId, userActionType: SbCommonReq4Log.UserActionType.USER_LOGIN))
                    {
                        writer.Writer($"Login Ipost [UserId={UserModel.UserId}] :" + erpMode);
                    }
                }
                catch (Exception e)
                {
                    LogUtils.Error(TAG, "Login.action:" + e.ToString());
                }
                //登录接口里的skey， 传到登出接口，防互踢
                ErpMasterHelper.GetResultFromErpServer("POST_LOGIN",
                    ErpMasterHelper.ParseErpJsonParameter("User", "get", "ChkLog4PC", data, true), out string requestKey);
                // An empty or unparsable reply skips both the kick-out and the back-login
                // bookkeeping, but OnLogin still runs below.
                var result = requestKey.Parse2JObject();
                if (!result.IsEquipNullOrEmpty()) {
                    // The reply's c field carries the result type; only
                    // TYPE_ACCOUNT_LOGGED_ELSEWHERE gets the kick-out handling.
                    var type = result["c"].ToString();
                    // erp将旧号顶下时 提示账号已在其他设备登录
                    if (type == TYPE_ACCOUNT_LOGGED_ELSEWHERE) {
                        // Kick-out sequence, in order: close the tools window, tell the main
                        // window, and raise the pre-logout and logout events for this username
                        // with the Overdue reason. Finally, the kick-out details go to the login
                        // window.
                        var preUserId = data["username"].GetString();
                        LogUtils.Info("LOGOUT_TIMEOUT", "注销")
                            .Info(x => x.Url("Login.action checkAccountLogin-> accountLogoutByApp"));
                        // With native windows the tools window is closed directly; otherwise it is
                        // closed through the UI thread.
                        if (EnvironmentSettings.IsSupportNativeOpenWindow) {
                            GetBrower(GlobalManager.ToolsWindowName)?.Close();
                        } else {
                            InvokeOnUiThread(() => {
                                SBWindow.GetSBWindow(GlobalManager.ToolsWindowName)?.Close();
                            });
                        }
                        var callBack = new JObject {
                            {SBWindowMessageContentInfo.INFO_ACTION_CALLBACK, true }
                        };
                        SBWindowManager.Instance().post(GlobalManager.MainViewWinName,
                            new SBWindowMessage(App.AppStartProcessId(), SB_REQUEST_ID_WINDOW_LOGIN, SBWindowEnum.TOOLS_LOGIN,
                                SBWindowMessageContent.Create(SBWindowMessageAction.KICK_OUT_LOGIN, callBack)));
                        OnPreLogout(preUserId, PRE_LOG_OUT_REASON_OVERDUE);
                        OnLogout(preUserId, External2Connected.ConnectTypeCode.Login_Manual, true, INFORM_ACCOUNT_LOGGED_ELSEWHERE);
                        // Takes the kickOut details from the reply, tagged with the
                        // logged-elsewhere reason by GetKickOutInfo.
                        var kickOutInfo = new KickOutInfo(GetKickOutInfo(result, true));
                        Hashtable ht = new Hashtable { { SBWindowMessageContentInfo.INFO_KICK_OUT_DATA, kickOutInfo } };
                        new SBWindowMessage(SBWindowEnum.LOGIN, SBWindowMessageContent.Create(SBWindowMessageAction.KICK_OUT_LOGIN, ht))
                            .Send();
                    } else {
                        // Records the raw ChkLog4PC reply with SystemManager under this username
                        // and company.
                        SystemManager.Instance().AddCompanyBackLogin(data["username"].GetString(), data["companyId"].GetString(), requestKey);
                    }
                }
                // OnLogin runs on both branches, including right after a kick-out, with the parsed
                // ChkLog4PC reply.
                OnLogin(result, erpMode, requestKey);
            };
            // The post callback invokes the handler through action1, which is null until this
            // point. The assignment comes before the post, so the callback finds it set.
            action1 = action2;
            try
            {
                // The device id and MAC must be known before they are added. JObject.Add throws if
                // data already has pcname or mac; that lands in the catch below, so no post is
                // made and statusCode holds the exception text.
                CheckComputerInfo();
                data.Add("pcname", DeviceId);
                data.Add("mac", MachineString);
                string requestParam = JsonConvert.SerializeObject(data,
                Formatting.None,
                new JsonSerializerSettings
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.None,
                });
                // The callback parses the body the same way Register does: from the first '{', or
                // wrapped as {"Error": body} when no brace exists. If parsing or the handler
                // throws, the handler is called once more with null, and a failure of that second
                // call is only logged.
                HttpRequests.HttpPostRequestByBrowserProfile(ErpMasterHelper.sErpsDomainUrl + ErpMasterHelper.sSbLoginUrl,
                    requestParam, (content) =>
                    {
                        try
                        {
                            JObject jObj = null;
                            if (content.Contains("{"))
                            {
                                jObj = JObject.Parse(content.Substring(content.IndexOf("{", StringComparison.OrdinalIgnoreCase)));
                            }
                            else
                            {
                                try
                                {
                                    if (jObj == null)
                                    {
                                        jObj = new JObject();
                                    }
                                    jObj.Add("Error", content);
                                }
                                catch (Exception e)
                                {
                                    LastErrorHelper.StoreLastInfo(nameof(ErpMasterHelper), LastInfoType.NORMAL, 40320,
                                        e.ToString());
                                }
                            }
                            action1?.Invoke(jObj);
                        }
                        catch (Exception ex)
                        {
                            LogUtils.Error(TAG + "_Login", ex.ToString());
                            try
                            {
                                action1?.Invoke(null);
                            }
                            catch (Exception e)
                            {
                                LogUtils.Error(TAG + "_Login", e.ToString());
                            }
                        }
                    }, null);
                // Reached as soon as the post call returns, so an empty statusCode means the
                // request was issued, not that the login succeeded.
                statusCode = "";
            }
            catch (Exception ex)
            {
                LogUtils.Warning(TAG + "_Login", ex.ToString());

                statusCode = ex.ToString();
            }
            // Null unless the handler has already run.
            return result;
        }

        /// <summary>
        /// Posts the same device-stamped request as Login to the login URL and returns the reply,
        /// without the window message or a completion step. A reply tagged error_type HttpError is
        /// not returned; its requestContent becomes statusCode instead. Both values reflect the
        /// reply only if the post's callback ran before the post call returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject ApplyAuth(JObject data, out string statusCode)
        {
            JObject result = null;
            string httpErrorContent = "";
            statusCode = "";
            // Routes the reply: an HttpError marker fills httpErrorContent, and anything else
            // becomes the result.
            Action<JObject> action = delegate (JObject rtn_data)
            {
                if (rtn_data.GetString("error_type") == "HttpError")
                {
                    httpErrorContent = rtn_data["requestContent"].GetString();
                }
                else
                {
                    result = rtn_data;
                }
            };
            try
            {
                CheckComputerInfo();
                data.Add("pcname", DeviceId);
                data.Add("mac", MachineString);
                string requestParam = JsonConvert.SerializeObject(data,
                    Formatting.None,
                    new JsonSerializerSettings
                    {
                        PreserveReferencesHandling = PreserveReferencesHandling.None,
                    });
                HttpRequests.HttpPostRequestByBrowserProfile(ErpMasterHelper.sErpsDomainUrl + ErpMasterHelper.sSbLoginUrl,
                    requestParam, (content) =>
                    {
                        try
                        {
                            JObject jObj = null;
                            if (content.Contains("{"))
                            {
                                jObj = JObject.Parse(content.Substring(content.IndexOf("{", StringComparison.OrdinalIgnoreCase)));
                            }
                            else
                            {
                                try
                                {
                                    if (jObj == null)
                                    {
                                        jObj = new JObject();
                                    }
                                    jObj.Add("Error", content);
                                }
                                catch (Exception e)
                                {
                                    LastErrorHelper.StoreLastInfo(nameof(ErpMasterHelper), LastInfoType.NORMAL, 40320,
                                        e.ToString());
                                }
                            }
                            action?.Invoke(jObj);
                        }
                        catch (Exception ex)
                        {
                            LogUtils.Error(TAG + "_Login", ex.ToString());
                            action?.Invoke(null);
                        }
                    }, null);
                // Copies whatever the handler stored so far. It is empty when the callback has not
                // run or when the reply was not an HttpError.
                statusCode = httpErrorContent;
            }
            catch (Exception ex)
            {
                LogUtils.Warning(TAG + "_Login", ex.ToString());
                statusCode = ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// Login variant that makes no network request: result stays null, and statusCode is a
        /// fixed JSON note unless adding pcname or mac throws. The out action, when invoked with
        /// login data, strips the same fields as Login's action and logs a fixed note as the ERP
        /// mode. It then calls OnLogin with the parse of an empty string and no request key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject UCloudLogin(JObject data, out string statusCode, out Action<JObject> action)
        {
            JObject result = null;
            action = null;
            object erpMode2 = null;
            Action<JObject> action3 = delegate (JObject data)
            {
                data.Remove("appSceneId");
                data.Remove("scenePack");
                data.Remove("adv");
                data.Remove("taskSystemOn");
                data.Remove("isNewStyleVideoOn");
                data.Remove("newZaltAt");
                data.Remove("newZaltStart");
                data.Remove("newZaltEnd");
                data.Remove("newZaltPackages");
                data.Remove("newZaltTitle");
                data.Remove("newZaltContent");
                data.Remove("newZaltMsg");
                data.Remove("delayPushOn");
                data.Remove("delayPushTimeOn");
                //登录信息是提交用户的手机型号
                data["deviceModel"] = DeviceInfo.DeviceInfoHelper.ComputerModelEnName;

                // Fixed JSON text passed to OnLogin as the ERP mode. The pass log serializes it
                // with JsonConvert, which writes it as a quoted JSON string.
                erpMode2 = "{\"error\":\"true\",\"note\":\"UCloud登录鉴权，不需要Ipost接口\"}";
                using (var writer = new PassLogger(PassLogTypeEnum.Login))
                {
                    writer.Writer("Login Ipost :" + JsonConvert.SerializeObject(erpMode2, Formatting.Indented));
                }
                try
                {
                    using (var writer = new PassLogger(PassLogTypeEnum.User, data: UserModel.UserId, userActionType: SbCommonReq4Log.UserActionType.USER_LOGIN))
                    {
                        writer.Writer($"Login Ipost [UserId={UserModel.UserId}] :" + JsonConvert.SerializeObject(erpMode2, Formatting.Indented));
                    }
                }
                catch (Exception e)
                {
                    LogUtils.Error(TAG, "Login.action:" + e.ToString());
                }
                //登录接口里的skey， 传到登出接口，防互踢
                string requestKey = "";
                // OnLogin reads username and companyId from whatever this parse yields. An
                // exception there is caught and logged inside OnLogin, and its finally block still
                // runs.
                var loginResult = requestKey.Parse2JObject();
                OnLogin(loginResult, erpMode2, null);
            };
            // The action is assigned before any setup, so the caller receives it even when the
            // code below throws.
            action = action3;
            try
            {
                CheckComputerInfo();
                data.Add("pcname", DeviceId);
                data.Add("mac", MachineString);
                string requestParam = JsonConvert.SerializeObject(data,
                    Formatting.None,
                    new JsonSerializerSettings
                    {
                        PreserveReferencesHandling = PreserveReferencesHandling.None,
                    });

                JObject jObj = null;
                statusCode = "{\"error\":\"true\",\"note\":\"UCloud登录鉴权，不需要Browser接口\"}";
                if (statusCode.Contains("{"))
                {
                    jObj = JObject.Parse(statusCode.Substring(statusCode.IndexOf("{", StringComparison.OrdinalIgnoreCase)));
                }
                else
                {
                    try
                    {
                        if (jObj == null)
                        {
                            jObj = new JObject();
                        }
                        jObj.Add("Error", statusCode);
                    }
                    catch (Exception e)
                    {
                        LastErrorHelper.StoreLastInfo(nameof(ErpMasterHelper), LastInfoType.NORMAL, 40320,
                            e.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtils.Warning(TAG + "_Login", ex.ToString());

                statusCode = ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// Logs the cached driver session out of the ERP server. With no cached session it succeeds
        /// without a request. After the request the cache is cleared whatever statusCode says; an
        /// exception keeps the cache and returns false with an empty statusCode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DriverLogout(out string statusCode)
        {
            try
            {
                if (sDriverLogin == null)
                {
                    statusCode = "";
                    return true;
                }

                // The body is built by concatenation. For username "u1" it reads
                // {"action":"logout","username":"u1","apiVersion":"…","type":0}, with type as a
                // bare number.
                string data = "{\"action\":\"logout\",\"username\":\"" + sDriverLogin.GetString("username", "") + "\"," +
                    "\"apiVersion\":\"" + SwitchConfigManager.API_VER + "\",\"type\":0" +
                    "}";

                ErpMasterHelper.GetResultFromErpServer("POST", data, out statusCode);

                sDriverLogin = null;
                return true;
            }
            catch (Exception e)
            {
                LogUtils.Warning(TAG + "_DriverLogout", e.ToString());

                statusCode = "";
                return false;
            }
        }

        /// <summary>
        /// Confirms a login for the driver path and returns true with the session in
        /// resultUserInfo. The cached reply is reused only when it is for the same username and
        /// companyId and is at most sDriverLoginTimeOut seconds old; otherwise ChkLog4PC is called,
        /// and a successful reply replaces the cache and sets isNewLogin. False means no userInfo,
        /// an empty or unparsable reply, or success "0", in which case statusCode is "false".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDriverLogin(JObject userInfo,
out string statusCode,
out bool isNewLogin,
out JObject resultUserInfo)
        {
            statusCode = null;
            isNewLogin = false;
            resultUserInfo = null;

            // While Need2ReLogin is false, the cached reply is returned as is, even when it is
            // null, and every check below is skipped.
            if (!Need2ReLogin)
            {
                resultUserInfo = sDriverLogin;
                return true;
            }

            if (userInfo == null)
            {
                return false;
            }

            // For example, a cached login_time 40 minutes old gives 2400 seconds, above 1800, so a
            // new login is made even for the same account. A missing or unparsable login_time
            // gives double.MaxValue and also forces a new login.
            if (sDriverLogin == null
                || sDriverLogin.GetString("username", "") != userInfo.GetString("username", "")
                || sDriverLogin.GetString("companyId", "") != userInfo.GetString("companyId", "")
                || lastLoginTime2CurrentTime() > sDriverLoginTimeOut)
            {
                //登录
                var param = new JObject
                {
                    { "action", "login" },
                    { "apiVersion", SwitchConfigManager.API_VER },
                    { "username", userInfo.GetString("username") },
                    { "passwd", userInfo.GetString("password") },
                    { "isAtFirst", userInfo.GetString("is_atfirst") },
                    { "isCompanyCRM", userInfo.GetString("is_company_crm") },
                    { "isSaasPro", userInfo.GetString("is_saas_pro") },
                    { "pcname", DeviceId },
                    { "mac", MachineString }
                };
                // TryAdd leaves an existing device_no untouched; here the key is new, so the
                // machine id is added.
                param.TryAdd("device_no", DeviceInfo.GetMachineId());

                var data = ErpMasterHelper.GetResultFromErpServer("POST", ErpMasterHelper.ParseErpJsonParameter("User", "get", "ChkLog4PC", param), out statusCode);

                if (data.IsEmptyString())
                {
                    return false;
                }

                // Drops leading text before the first '{' when the reply starts with neither '['
                // nor '{'. With no '{', IndexOf returns -1, so the text is kept and Parse2JObject
                // decides.
                if (data[0] != '[' && data[0] != '{')
                {
                    int start = data.IndexOf("{", StringComparison.OrdinalIgnoreCase);
                    if (start > 0)
                    {
                        data = data.Substring(start);
                    }
                }

                resultUserInfo = data.Parse2JObject();

                if (resultUserInfo.IsEquipNullOrEmpty())
                {
                    return false;
                }

                if (resultUserInfo.ContainsKey("success") && resultUserInfo.GetString("success") == "0")
                {
                    //设置了登录信息，但是账号密码有问题
                    statusCode = "false";
                    return false;
                }

                //------ 驱动 确认用户登录时关闭加密助手 ------
                SuperBrowserCommonShared.Managers.CryptoManager
                    .UnloadAppCryptoHelper();
                //-----------------------------------

                sDriverLogin = resultUserInfo;
                // Reached only by a fresh successful login, after the crypto helper is unloaded
                // and the cache is updated; the reuse branch below leaves isNewLogin false.
                isNewLogin = true;
            }
            else
            {
                resultUserInfo = sDriverLogin;
            }

            return true;
        }

        /// <summary>
        /// Posts a logout for data's username with the company's stored skey, writes a user-action
        /// pass log with the ERP reply, raises the pre-logout and logout events, and returns the
        /// parsed reply. Null data returns null with statusCode "data is null"; any exception
        /// returns null with the exception text and skips the events. type is inserted unquoted, so
        /// it must be numeric text such as "0" or "8" for the body to stay valid JSON.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject Logout(JObject data, bool isPassivity, out string statusCode, string preLogoutInfo,
            string type = "0", string msg = "")
        {
            try
            {
                if (data == null)
                {
                    statusCode = "data is null";
                    return null;
                }
                CheckComputerInfo();

                string post_data =
                    "{\"action\":\"logout\",\"username\":\"" + data.GetString("username") + "\"," +
                    "\"pcname\":\"" + DeviceId + "\"," +
                    "\"mac\":\"" + MachineString + "\"," +
                    "\"apiVersion\":\"" + SwitchConfigManager.API_VER + "\"," +
                    "\"type\":" + type + ",\"skey\":\"" + SystemManager.Instance().GetCompanyLoginInfo(data.GetString("companyId")) + "\"," +
                    "\"msg\":\"" + msg + "\"" +
                    "}";

                ErpMasterHelper.GetResultFromErpServer("POST", post_data, out statusCode, out string content);
                // userId and companyId are captured before the log callback. companyId falls back
                // to the current CompanyId when data has no companyId, as with the parameters
                // LogoutReport builds.
                var userId = UserId;
                var companyId = data["companyId"]?.ToString() ?? CompanyId;
                PassLogger.Logger().Create(passLog: logger =>
                {
                    logger.Reset().SetTag(PassLogTypeEnum.User.ToString()).SetLogType(PassLogTypeEnum.User)
                        .SetSourceId(userId,true,companyId)
                        .SetData(new JObject
                        {
                            [AdditionalParam.KEY_UA_ID] = userId
                        }).SetLogOperation(SbCommonReq4Log.UserActionType.USER_LOG_OUT)
                        .MessageKV("akstBefUStat", "4")
                        .Writer($"注销前的独立会话状态:4")
                        .MessageKV("akstAftUStat", "204001")
                        .Writer($"注销后的独立会话状态：204001")
                        .MessageKV("erpAPIResponseContent", content)
                        .Writer($"erp响应结果：" + content);
                });
                LogUtils.Debug(TAG + "_Logout", "userName=" + data.GetString("username") + ";result=" + content);

                // The events are raised after the server call and carry the username, not the user
                // id.
                OnPreLogout(data.GetString("username"), preLogoutInfo);
                OnLogout(data.GetString("username"), External2Connected.ConnectTypeCode.Login_Manual, isPassivity,
                    msg);

                return content.Parse2JObject();
            }
            catch (Exception e)
            {
                if (data != null)
                {
                    LogUtils.Error(nameof(Logout), data.GetString("username"));
                }

                statusCode = e.ToString();

                return null;
            }
        }

        /// <summary>
        /// Hands the current company to SystemManager as kicked out; no server call is made here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LostLoginStatus()
        {
            SystemManager.Instance().KickedOut(CompanyId);
        }

        //用于主动退出情况
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogoutReport(string userId = "", string companyId = "", bool isPassivity = false)
        {
            // Builds the logout parameters from the current session: type "0" for a passive logout
            // and "8" otherwise, with the skey stored for companyId (an empty string by default).
            var param = new JObject
            {
                ["pcname"] = DeviceId,
                ["userId"] = UserId,
                ["username"] = UserName,
                ["mac"] = MachineString,
                ["apiVersion"] = SwitchConfigManager.API_VER,
                ["type"] = isPassivity ? "0" : "8",
                ["skey"] = SystemManager.Instance().GetCompanyLoginInfo(companyId),
                ["msg"] = ""
            };
            JObject body = new JObject();
            // A passive logout goes through Logout with the Passivity reason, which raises the
            // logout events. Otherwise only the PBX is told the user stopped; OnLogin takes this
            // path before applying each new login reply. Either reply is passed to DismissNotify.
            if (isPassivity)
            {
                body = Logout(param, false, out _, PRE_LOG_OUT_REASON_PASSIVITY);
            }
            else
            {
                // Uses PbxUserActiveStop when IsWebRTC is set and PbxUserStop otherwise; the
                // enum's int value is sent as text.
                var userSatus = UserModel.IsWebRTC ? PbxUserStatusEnum.PbxUserActiveStop : PbxUserStatusEnum.PbxUserStop;
                body = VoipActionsHelperController.PbxIamOnline(((int)userSatus).ToString(), "", "");
            }

            DeviceSwitch.DismissNotify(body);
        }

        /// <summary>
        /// Resets the login fields under sLoginLock. DeviceId, flags such as IsBoss, and the
        /// observer list are kept. Because MachineString is emptied, the next CheckComputerInfo
        /// reads the device details again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clear()
        {
            lock (sLoginLock)
            {
                sDriverLogin = null;
                sOAuthString = "";
                sMachineString = "";
                sMachineName = "";
                // Set to an empty string rather than GUEST_USER_ID, so IsGuest is false after a
                // Clear.
                sUserId = "";
                sUserName = "";
                sCompanyId = "";
                sCompanyName = "";
                sLastLoginTime = "";
                sIsBlacklistWhitelist = 0;
                sAppToken = "";
                sBrowserUserToken = "";
                sLoginIp = "";
                sSipKey = "";
            }
        }

        #region Session helpers
        // 登出前的原因（OnPreLogout 的 info）
        public const string PRE_LOG_OUT_REASON_NORMAL_EXIT = "NormalExit";
        /// <summary>
        /// Reason passed to OnPreLogout when the ChkLog4PC reply says the account logged in
        /// elsewhere.
        /// </summary>
        public const string PRE_LOG_OUT_REASON_OVERDUE = "Overdue";
        public const string PRE_LOG_OUT_REASON_PASSIVITY = "Passivity";
        // 被挤下线时告诉观察者的原因
        public const string INFORM_ACCOUNT_LOGGED_ELSEWHERE = "AccountLoggedElsewhere";

        // 驱动登录：每次都向服务器重新确认；同一账号的登录超过此秒数后重新登录
        private static bool Need2ReLogin = true;
        /// <summary>
        /// 30 * 60 = 1800 seconds, compared with lastLoginTime2CurrentTime in CheckDriverLogin.
        /// </summary>
        private static readonly double sDriverLoginTimeOut = 30 * 60;

        /// <summary>
        /// Seconds since the driver login's login_time (unknown: as if timed out).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double lastLoginTime2CurrentTime()
        {
            // For example, a login_time 10 minutes before now gives 600. DateTime.Now is local
            // time, so a login_time without an offset is taken as local.
            return DateTime.TryParse(sDriverLogin?.GetString("login_time"), out DateTime time) ? (DateTime.Now - time).TotalSeconds : double.MaxValue;
        }

        /// <summary>
        /// Online unless IsOnline was cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckNoNetwork()
        {
            // True means online: GetCompanyConfig fetches only when this returns true.
            return IsOnline;
        }

        /// <summary>
        /// Fills the device id, the MAC (first non-loopback adapter) and the machine name once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckComputerInfo()
        {
            // Skips only when both values are set. If no adapter qualifies, MachineString stays
            // empty and the lookup repeats on every call.
            if (!string.IsNullOrEmpty(DeviceId) && !string.IsNullOrEmpty(MachineString))
                return;
            // MachineName is refreshed together with DeviceId but is not part of the skip check
            // above.
            DeviceId = DeviceInfo.GetMachineId();
            MachineName = Environment.MachineName;
            foreach (var adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                // Takes the first non-loopback adapter with a hardware address, in the order the
                // system lists them. PhysicalAddress.ToString gives the bytes as hex without
                // separators, such as 001A2B3C4D5E.
                if (adapter.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback && adapter.GetPhysicalAddress().GetAddressBytes().Length > 0)
                {
                    MachineString = adapter.GetPhysicalAddress().ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// The kick-out details of a ChkLog4PC reply ("kickOut": where and when the account logged in
        /// again), with the reason when it logged in elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JObject GetKickOutInfo(JObject result, bool loggedElsewhere)
        {
            // When the reply has a kickOut object, that same object is changed in place; otherwise
            // a new empty object is used. Either way, the result carries at least msg when
            // loggedElsewhere is true.
            var info = result["kickOut"] as JObject ?? new JObject();
            if (loggedElsewhere)
                info["msg"] = INFORM_ACCOUNT_LOGGED_ELSEWHERE;
            return info;
        }

        /// <summary>
        /// Runs the action on the WPF application's thread. A method of its own, so that the login's
        /// completion does not load PresentationFramework (which Mono lacks) unless this runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeOnUiThread(Action action)
        {
            // Dispatcher.Invoke blocks until the action finishes; with no current Application,
            // nothing runs.
            System.Windows.Application.Current?.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Advertising conversion upload: the ad service is not part of this build, so nothing is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UploadConversionData(JObject data)
        {
        }

        /// <summary>
        /// Adds the login's context (company, network ports) to the login record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UploadPassLog(PassLogger writer, LaunchContext launchContext)
        {
            writer.MessageKV("companyId", launchContext.CompanyId)
                .Writer($"login [UserId={UserId}] ports {launchContext.NetBeforePort}/{launchContext.NetAfterPort}");
        }
        #endregion

        #region Event
        /// <summary>
        /// Applies a login reply to the session, in this order: LogoutReport reports the previous
        /// session as stopped, the reply is copied into the properties and SystemManager, and
        /// observers get the reply. Then the URL paths are set, a UserInfo is built for
        /// GlobalProperties, the reply is cached and a log is written. The finally block runs even
        /// when a step throws: it saves the after-login context when this reply matches the launch
        /// message, then notifies the observers with the reply and the ERP mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnLogin(object result, object erpMode, object requestKey)
        {
            try
            {
                LogUtils.Debug(TAG, "On Login Event.");

                // Read before the login is applied below, and passed to DealLoginSuccess together
                // with the new request key.
                string preSkey = SystemManager.Instance().GetCompanyBackLogin(((JObject)result)["username"].ToString(),
                    ((JObject)result)["companyId"].ToString());
                //主动退出
                LogoutReport(companyId: ((JObject)result)["companyId"].ToString());

                // result must be a JObject with username and companyId. Otherwise the casts or
                // lookups throw, the remaining steps are skipped, and only the finally block runs.
                var data = (JObject)result;
                if (data.ContainsKey("blackWhitelist"))
                {
                    IsBlacklistWhitelist = Convert.ToInt32(data.GetInt("blackWhitelist"));
                }

                DeviceConfig.LoginErpAPIInfo(data.GetString("scenePack"), data.GetString("appSceneId"));
                UserId = data.GetString("userId");
                UserName = data.GetString("username");
                CompanyId = data.GetString("companyId");
                CompanyName = data.GetString("companyName");
                LastLoginTime = data.GetString("login_time");
                BrowserUserToken = data.GetString("browserUserToken");
                LoginIp = data.GetString("login_ip");

                // Stores the reply's skey for the company with SystemManager. Logout and
                // LogoutReport send whatever GetCompanyLoginInfo returns as their skey.
                SystemManager.Instance().SetCompanyLoginInfo(CompanyId,
                    data.GetString("skey"));

                SystemManager.Instance().DealLoginSuccess(CompanyId, preSkey, requestKey.GetString());

                // Observers are copied under the lock and called outside it, so a slow observer
                // does not hold sLoginLock. They receive the reply JObject itself, so a change one
                // observer makes is seen by the next.
                IUserObserver[] observerArray = {};
                lock (sLoginLock)
                {
                    observerArray = GetLoginObserverList().ToArray();
                }

                foreach (var observer in observerArray)
                {
                    observer.OnLogin(data);
                }
                // Sets the URL paths now, with false as the last argument, before UserInfo clones
                // CurrentUrlPaths; the thread-pool task below repeats the call with true.
                EnvironmentSettings.InitUrlPathsWithOutLoadCompanyTenantId(data.GetString("platformUrl"),
                        data.GetString("forum_url"),
                        data.GetString("crm_url"),
                        data.GetString("short_url"),
                        false);
                // Its ports go into both UserInfo and the login pass log.
                var launchContext = new LaunchContext(CompanyId, true);

                // Snapshot of the session for GlobalProperties. IsSyleZaCRM is true unless the
                // reply has is_common_crm equal to 1: {"is_common_crm":1} gives false, and a
                // missing key gives true. IsBoss, IsStaff and similar flags go only into this
                // object; this class's own properties for them keep their values.
                var userInfo = new UserInfo
                {
                    IsBlacklistWhitelist = IsBlacklistWhitelist,
                    AppToken = data.GetString("appToken"),
                    SipKey = data.GetString("sipKey"),
                    ErpMode = erpMode.GetString(),
                    IsBoss = data.GetBool("isBoss"),
                    IsEnableF12 = data.GetBool("isEnableF12"),
                    IsStaff = data.GetBool("isStaff"),
                    IsSyleZaCRM = !(data.ContainsKey("is_common_crm") && data["is_common_crm"].GetInt() == 1),
                    IsDevops = data.GetBool("isDevops"),
                    UserName = data.GetString("username"),
                    UserId = data.GetString("userId"),
                    StaffNo = data.GetString("staff_no"),
                    CompanyId = data.GetString("companyId"),
                    Enviroment = EnvironmentSettings.CurrentEnvrionment,
                    CompanyName = data.GetString("companyName"),
                    CompanyAccName = data.GetString("companyAccName"),
                    CompanyAccNo = data.GetString("companyAccNo"),
                    LoginIp = data.GetString("login_ip"),
                    CheckEmailStatus = data.GetInt("check_email_status"),
                    CompanyAccBank = data.GetString("companyAccBank"),
                    CompanyAccBranch = data.GetString("companyAccBranch"),
                    AppRegInfo = data.GetString("appRegInfo"),
                    LoginTime = data.GetString("login_time"),
                    DevicePcName = data.GetString("devicePcName"),
                    Check50AppRef = data.GetString("check50AppRef"),
                    UserToken = data.GetString("userToken"),
                    BrowserUserToken = data.GetString("browserUserToken"),
                    Mac = data.GetString("mac"),
                    DeviceSerial = data.GetString("device_serial"),
                    AccountClassName = data.GetString("companyAccClassName"),
                    Mobile = data.GetString("mobile"),
                    PushJobId = data.GetString("push_job_id"),
                    TopAdv = data.GetString("top_adv"),
                    SkSecondsInfo = data.GetString("skSecondsInfo"),
                    IsGroupAccount = true,
                    IsScreen = true,
                    IsSecondVerified = data.GetInt("secondVerified"),
                    AutoDialday = data.GetDouble("autoDialday"),
                    authorizeForLoginEncrypt = data.GetString("authorizeForLoginEncrypt"),
                    UrlPaths = (JObject)EnvironmentSettings.CurrentEvnType.CurrentUrlPaths.CloneJsonObject(),
                    NetPort = launchContext.NetBeforePort,
                    NetPortFuck = launchContext.NetAfterPort
                };

                DeviceConfig.LoginAppCrm(data.GetString("appCrmAdrss"), data.GetString("appCrmAdrssCn"));
                LoginConfig.SaveCacheLoginInfo(data.JsonDeSerialize<JObject>());

                // Only a taskSystemOn value of "1" passes true for the task system.
                GlobalProperties.Instance().OnLogin(userInfo, true,data.ContainsKey("activityWindowInfo")?data["activityWindowInfo"]: null, data.GetString("taskSystemOn").Equals("1"));

                UploadConversionData(data);

                // A C# using declaration: the writer is disposed when the try block ends, after
                // the thread-pool task is posted.
                using var writer = new PassLogger(PassLogTypeEnum.User, data: GlobalProperties.UserId);
                writer.SetLogOperation(SbCommonReq4Log.UserActionType.USER_LOGIN);
                UploadPassLog(writer, launchContext);

                // Runs on another thread after OnLogin may already have returned. Its errors are
                // logged there and never reach the catch or finally below.
                ThreadManager.PostTaskToThreadPool(nameof(OnLogin),
                    () =>
                    {
                        try
                        {
                            EnvironmentSettings.InitUrlPaths(data.GetString("platformUrl"),
                                data.GetString("forum_url"),
                                data.GetString("crm_url"),
                                data.GetString("short_url"),
                                true);
                            AroundSaleProgressManagerProgress.AroundSaleProgressServiceSelf = null;

                            if (GlobalSwitch.On(GlobalSwitch.Item.EnableInfoNotify, false))
                            {
                                WindowActionService.SendMessageToWindow(SBWindowEnum.MAIN,
                                    SBWindowEnum.INFO_NOTIFY_CLIENT,
                                    SBWindowMessageAction.INFO_NOTIFY_REQUEST,
                                    new JObject());
                            }
                        }
                        catch (Exception e)
                        {
                            LogUtils.Error(TAG, nameof(OnLogin) + "_PostTaskToThreadPool:" + e.ToString());
                        }
                    });


                LogUtils.Debug(TAG, "On Login Event end.");
            }
            catch (Exception ex)
            {
                LogUtils.Error(TAG, "onLogin:" + ex.ToString());
                ErrorManageLog.ErrorLogs(ex, "onLogin", -121);
            }
            finally
            {
                // responseContent is the ERP mode text, encrypted when that succeeds and otherwise
                // falling back to the plain text through GetOrDefault. This form is the one saved
                // and sent to the system-manager observer, while the other observers get the plain
                // erpMode.
                var responseContent = erpMode.GetString();
                responseContent = responseContent.GetEncryptStr(SbUtils.GetReverse("YOUR_ENCRYPTION_KEY"), autoInit: true).GetOrDefault(responseContent);
                // Runs only when the process was started to continue another process's login and
                // this reply deep-equals that launch message's UserMsg. The launch context, the
                // reply and the ERP mode are then written to LaunchInfoPath.
                if (EnvironmentSettings.IsNeedAfterStartProcess
                    && JToken.DeepEquals(result as JToken, EnvironmentSettings.LaunchSourceProcessMsg?[nameof(LaunchContext.UserMsg)]))
                {
                    EnvironmentSettings.AfterLoginContext = new JObject
                    {
                        [nameof(LaunchContext)] = new LaunchContext(((JObject)result)["companyId"]?.ToString(), true)
                            .ToHashtable().JsonSerialize<JObject>(),
                        [nameof(result)] = result.JsonSerialize<JObject>(),
                        [nameof(erpMode)] = responseContent
                    };
                    EnvironmentSettings.AfterLoginContext.JsonSerialize().AsFileWriter(EnvironmentSettings.LaunchInfoPath);
                }

                IUserObserver[] observerArray;
                lock (sLoginLock)
                {
                    observerArray = GetLoginObserverList().ToArray();
                    // A system-manager observer, when one is found among the observers, is called
                    // inside the lock with the encrypted ERP mode.
                    if (!observerArray.IsEmpty() && observerArray.QueryObserverSystemManagerBack() is ISystemManagerBack systemManagerBack)
                    {
						systemManagerBack.OnLogin(result, responseContent);
                    }
                }
               // All observers then get OnLogin(result, erpMode) through the observe handler,
               // stopped after 10 seconds; the returned value is discarded.
               _ = observerArray.GetObserveHandler().Subscribe(nameof(UserModel), observer => observer.OnLogin(result, erpMode)).RunStop(TimeSpan.FromSeconds(10));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IUserObserver> GetLoginObserverList()
        {
            // Returns a copy, so the caller can enumerate it while the list changes; each caller
            // in this class takes sLoginLock around the copy.
            return new List<IUserObserver>(sLoginObserverList);
        }

        //登出前
        //reason：{"NormalExit":"NormalExit","Overdue":"Overdue","Passivity":"Passivity"}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPreLogout(object userId, object preLogoutInfo)
        {
            // Unlike OnLogin, observers are called while sLoginLock is held. They are called only
            // when SystemManager has no back-login entry for the current UserId and CompanyId;
            // with an entry, no observer is told.
            lock (sLoginLock)
            {
                var observerList = GetLoginObserverList();

                if (SystemManager.Instance().GetCompanyBackLogin(UserId, CompanyId).GetString() == "")
                {
                    foreach (var observer in observerList)
                    {
                        observer.OnPreLogout(Convert.ToString(userId), Convert.ToString(preLogoutInfo));
                    }
                }
            }
        }

        //登出
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnLogout(object userId, object type, bool isPassivity, object msg)
        {
            // Uses the same gate and locking as OnPreLogout. userId, type and msg reach observers
            // through Convert.ToString, so a null becomes an empty string.
            lock (sLoginLock)
            {
                var observerList = GetLoginObserverList();

                if (SystemManager.Instance().GetCompanyBackLogin(UserId, CompanyId).GetString() == "")
                {
                    foreach (var observer in observerList)
                    {
                        observer.OnLogout(Convert.ToString(userId), Convert.ToString(type), Convert.ToString(msg));
                    }
                }
            }
        }
        #endregion
    }
}
