/*
 * Decides which built-in plugin packages a browser client gets, from its core type, server
 * configuration and user rules, and prepares them for loading. The list getters fetch ids from
 * AdvancedSettingCenterModel and pass them through ReducePluginByBrowserRunModel; the sidebar
 * getters then intersect that result with configured lists. AutoLoadBuiltinPlugin calls InitPlugin
 * for each package. InitPlugin finds the package folder, builds its template through
 * CreatePluginInfo, records the path in PluginPath and wc_plugin_path.txt, and returns a JSON
 * descriptor. Ids come from CreatePluginId and CreateId, which cut one segment out of the
 * addresses built by the Get…Launch methods. AddFileWatch puts a one-shot watcher on each plugin
 * folder, and a change there calls RemoveWatch, which starts one update-check thread per package.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared;
using SuperBrowserSharedProtocal.Win.Plugin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using SuperBrowserCommonShared.Browser;
using Ionic.Zip;
using SuperBrowserShared.Model.Plugin;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// Holds no instance state. Its shared state is three static dictionaries plus files under the
    /// client's user root and document root. pluginPathUsed and fileWatchDic are locked on the
    /// dictionary object itself when touched from InitPlugin, AutoLoadBuiltinPlugin and the watcher
    /// code.
    /// </summary>
    public static class BuiltinPluginModel
    {
        private static readonly string TAG = "BuiltinPlugin";

        //工作台
        public const string SBBackgroundPName = "SBBackground.zip";
        /// <summary>
        /// These zip names double as plugin ids: the switch statements below match incoming ids
        /// against them directly, and RemoveWatch maps each one to a folder under plugins/.
        /// Renaming a constant therefore changes which branch an id takes and which folder is
        /// checked.
        /// </summary>
        public const string SBCRMPName = "SBCRM.zip"; //客户关系管理
        public const string SBWorkbenchPName = "SBWorkbench.zip"; //专题功能

        public const string SBShopReportPName = "SBShopReport.zip";
        //帮助
        public const string SBHelpPName = "SBHelp.zip"; //帮助

        //其他
        public const string SBSemsPName = "SBSems.zip";
        public const string SBSettingPName = "SBSetting.zip"; //运行环境设置 界面
        public const string SBMessagePName = "SBMessage.zip"; //客户服务 之通知消息模块
        public const string SBEcologyPName = "SBEcology.zip";
        public const string SBPasswordPName = "SBPassword.zip";
        public const string SBShopPName = "SBShop.zip";
        public const string SBRPAName = "SBRPA.zip";
        public const string SBRPAEditorName = "SBRPAEditor.zip";
        public const string SBEnvName = "SBEnv.zip";//智能运营
        public const string SBRPAPlayerName = "SBRPAPlayer.zip";//RPA解释器
        public const string SBTodoName = "SBTodo.zip";//自建待办
        public const string SBShieldName = "SBShield.zip";//浏览器屏蔽 
        public const string SBLinkFox = "SBLinkFox.zip";//超连狐
        public const string SBUpdate = "SBUpdate.zip";//系统更新

        #region 首次化
        /// <summary>
        /// Set only after the first Init has finished its update wait. Nothing in this class resets
        /// it, so Clear empties the dictionaries without making a later Init run again.
        /// </summary>
        private static bool isInit = false;
        /// <summary>
        /// key:zipName value:path
        /// bug 127953 覆盖安装，切换到新版本，覆盖原有旧版插件，导致功能不一致
        /// </summary>
        private static Dictionary<string, string> pluginPathUsed = new Dictionary<string, string>();
        //key path value watcher
        private static Dictionary<string, FileSystemWatcher> fileWatchDic = new Dictionary<string, FileSystemWatcher>();
        private static Dictionary<string, string> sbconfigDic = new Dictionary<string, string>();
        /// <summary>
        /// 首次化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            // Once isInit is true, a later call returns at once. The flag is raised only after
            // CheckAllBuiltinPluginUpadata returns, and that call can block the calling thread for
            // about fifteen seconds.
            if (isInit)
                return;
            
            // The three maps are recreated before the update check, so the check and later loads
            // start from empty path and watcher registries.
            pluginPathUsed = new Dictionary<string, string>();
            fileWatchDic = new Dictionary<string, FileSystemWatcher>();
            sbconfigDic = new Dictionary<string, string>();
            //检查内置插件更新
            CheckAllBuiltinPluginUpadata();

            isInit = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clear()
        {
            // Clear empties the existing instances instead of replacing them, so lock statements
            // on pluginPathUsed and fileWatchDic keep using the same objects. InitPlugin calls
            // this at the end of every run that returns a descriptor.
            if (pluginPathUsed != null)
            {
                pluginPathUsed.Clear();
            }

            if (fileWatchDic != null)
            {
                fileWatchDic.Clear();
            }
            if (sbconfigDic != null)
            {
                sbconfigDic.Clear();
            }
        }
        #endregion

        /// <summary>
        /// 获取组管理不可用的内置插件名称列表.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetGroupAccountDisablePluginList()
        {
            // A new list is built on each call, so callers may change it without affecting later
            // calls. It holds five names, one of which comes from SBSetting rather than from the
            // constants above.
            var pluginList = new List<string>(new string[]
            {
                SBEnvName,
                SBSetting.PLUGIN_ZIP_NAME,
                SBShopPName,
                SBRPAEditorName,
                SBRPAName
            });
            return pluginList;
        }

        /// <summary>
        /// 获取全部内置插件Id列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetAllBuiltinPlugIDList(IBrowserDataProvider dataProvider)
        {
            // A null provider yields null, not an empty list. GetNormalPlugInList and AutoLoad
            // callers rely on ?? or null checks to turn that into nothing.
            if (dataProvider == null)
                return null;
            //获取全部插件Id列表
            var plugInList = AdvancedSettingCenterModel.Instance.GetPluginExtensionList(dataProvider, bSpecialUse: false);
            //剔除不適用於當前DP的插件
            var reducePlugInList = ReducePluginByBrowserRunModel(dataProvider, plugInList);

            return reducePlugInList;
        }
        /// <summary>
        /// Same flow as the overload above, except that filterExtentionList and false are handed to
        /// GetPluginExtensionList before the core-type reduction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetAllBuiltinPlugIDList(IBrowserDataProvider dataProvider, List<string> filterExtentionList)
        {
            if (dataProvider == null)
                return null;
            //获取全部插件Id列表
            var plugInList = AdvancedSettingCenterModel.Instance.GetPluginExtensionList(dataProvider, filterExtentionList, false);
            //剔除不適用於當前DP的插件
            var reducePlugInList = ReducePluginByBrowserRunModel(dataProvider, plugInList);
            return reducePlugInList;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetHidenPlugInList()
        {
            // Seven names. Like the group list, it is rebuilt on every call, so callers can modify
            // their copy.
            List<string> hidenList = new List<string>
            {
                SBSetting.PLUGIN_ZIP_NAME, //设置插件默认不显示
                SBRPAEditorName,//RPA编辑器，屏蔽
                SBLinkFox,//超连狐
                SBSems.PLUGIN_ZIP_NAME,//连连计划，屏蔽
                SBTodo.PLUGIN_ZIP_NAME,//自建待办
                SBShield.PLUGIN_ZIP_NAME,//超级浏览器屏蔽
                SBUpdate//系统更新
            };
            return hidenList;
        }

        /// <summary>
        /// Differs from GetAllBuiltinPlugIDList only in the flag handed to GetPluginExtensionList
        /// (bFilterPluginFile false instead of bSpecialUse false). The reduction step afterwards is
        /// the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetAllBuiltinPlugInList(IBrowserDataProvider dataProvider)
        {
            if (dataProvider == null)
                return null;

            //获取插件Id列表
            var plugInList = AdvancedSettingCenterModel.Instance.GetPluginExtensionList(dataProvider, bFilterPluginFile: false);
            var reducePlugInList = ReducePluginByBrowserRunModel(dataProvider, plugInList);
            return reducePlugInList;
        }

        /// <summary>
        /// 根据当前浏览器的运行状态剔除不允许使用的扩展插件
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <param name="plugInList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> ReducePluginByBrowserRunModel(object dataProvider, List<string> plugInList)
        {
            // If either argument is null, plugInList is returned unchanged, possibly null, before
            // the cast below. The cast throws InvalidCastException for any provider object that
            // does not implement IBrowserDataProvider.
            if (dataProvider == null || plugInList == null)
                return plugInList;

            // 目标剔除的插件列表
            List<string> destroyPlugInList = new List<string>();

            var coreType = ((IBrowserDataProvider)dataProvider).ClientCoreType;

            //判断当前插件列表是否包含阿里插件列表(自动登录插件不受影响)，有则剔除
            if (coreType == CoreType.STARCORE_X || coreType == CoreType.STARCORE_W32)
            {
                // GetLoginExtensionName returns null when a login page template is active for the
                // Chrome or IE entry. Only in that case are the ids from GetAliPlugInList marked
                // for removal, and only for the two STARCORE cores.
                string loginPluginTemplate = GetLoginExtensionName();
                if(loginPluginTemplate == null)
                    destroyPlugInList.AddRange(GetAliPlugInList());
            }
            // Every core except CHROME marks SBBackgroundPName for removal. Combined with the next
            // block, CHROME ends up with the name appended and kept. SUPPERCORE drops any copy it
            // had. Other cores get it appended and then filter it out again.
            if (coreType != CoreType.CHROME)
                destroyPlugInList.Add(SBBackgroundPName);
            // 56205 BUG插件号，根据核心类型过滤
            if (coreType != CoreType.SUPPERCORE)
            {
                // Add changes the list passed in, so the caller's own list also gains
                // SBBackgroundPName. A list that already held it ends up with two copies, and for
                // CHROME both are kept in the result.
                try
                {
                    //账号下线入口，需要使用super codebase
                    destroyPlugInList.AddRange(new string[] { SBRPAName, SBRPAPlayerName });
                    //兼容超级浏览器核心的客户关系管理
                    plugInList.Add(SBBackgroundPName);
                }
                catch (Exception ex)
                {
                    LogUtil.DebugWriteException(ex);
                }
            }
            else
            {
                // On SUPPERCORE the only extra removal is SBTodoName, and only when
                // IsProhibitedByLocalWhiteList reports it for this provider.
                if (DatCode9527FromSuperbsWatchdog.Instance.IsProhibitedByLocalWhiteList(dataProvider))
                    destroyPlugInList.Add(SBTodoName);
            }
            var reducePlugInList = new List<string>();
            foreach (var plugInId in plugInList)
            {
                // The prefix is removed wherever it occurs before comparing, but the original
                // prefixed id goes into the result, with order and duplicates kept. Example: a
                // CHROME provider with [SBRPA.zip, SBHelp.zip] marks SBRPA.zip and
                // SBRPAPlayer.zip, appends SBBackground.zip, and returns [SBHelp.zip,
                // SBBackground.zip].
                var id = plugInId.Replace(SuperBrowserSharedProtocal.Win.Plugin.PluginDefine.EXTENSION_ID_REPLACEMENT_PREFIX, string.Empty);
                if (destroyPlugInList.Contains(id))
                    continue;
                else
                    reducePlugInList.Add(plugInId);
            }
            return reducePlugInList;
        }
        /// <summary>
        /// 获取插件的id列表的jarray
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JArray GetAllBuiltinPlugInIdJArray(IBrowserDataProvider dataProvider)
        {
            // A null provider gets an empty array here, unlike the list getters, which return
            // null.
            if (dataProvider == null)
                return new JArray();

            JArray jarray = new JArray();
            var idList = GetAllBuiltinPlugIDList(dataProvider);

            if (idList != null && idList.Count > 0)
            {
                foreach (var item in idList)
                {
                    // 2020.2.27将字符串转JArray，作为特殊功能
                    try
                    {
                        // The workbench and background names are not added as strings. Each one
                        // stands for a JSON array kept in the data tunnel under its own key, and
                        // the elements of that array are added one by one, flattening them into
                        // the result.
                        switch (item)
                        {
                            case SBWorkbenchPName:
                                var workbench = Newtonsoft.Json.Linq.JArray.Parse(dataProvider.DataTunnelConfImp.GetValue(SuperBrowserCommonShared.ConstantCenter.DataTunnelKeyType.EXTENSION_WORKBENCH, string.Empty, dataProvider.ClientShardId));
                                foreach (var workbenchItem in workbench)
                                    jarray.Add(workbenchItem);
                                break;
                            case SBBackgroundPName:
                                var background = Newtonsoft.Json.Linq.JArray.Parse(dataProvider.DataTunnelConfImp.GetValue(SuperBrowserCommonShared.ConstantCenter.DataTunnelKeyType.EXTENSION_CRM, string.Empty, dataProvider.ClientShardId));
                                foreach (var backgroundItem in background)
                                    jarray.Add(backgroundItem);
                                break;
                            // SBTodoName is left out of the array entirely.
                            case SBTodoName:
                                break;//自建待办，暂不加入组管理
                            default:
                                jarray.Add(item);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If reading the stored value throws, or it cannot be parsed as a JSON
                        // array, the plain name is added instead, so the entry still appears. For
                        // the workbench and background cases Parse fails before any element is
                        // added, so no half-copied array is left behind.
                        BrowserCWrapper.Instance().LogI(TAG, $"GetAllBuiltinPlugInIdJArray,Exception:"+ex.Message);
                        jarray.Add(item);
                    }
                }
            }
            return jarray;
        }

        /// <summary>
        /// 获取必备插件
        /// </summary>
        /// <param name="dataProvider">数据桥</param>
        /// <returns>必备插件列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetEssentialBuiltinPlugInList(IBrowserDataProvider dataProvider)
        {
            if (dataProvider == null)
                return null;

            return null;
        }
        /// <summary>
        /// 获取侧边栏内置插件
        /// </summary>
        /// <param name="dataProvider">数据桥</param>
        /// <returns>侧边栏内置插件列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetSidebarBuiltinPlugInList(IBrowserDataProvider dataProvider)
        {
            if (dataProvider == null)
                return null;
            // The template-style cores STARCORE_X and STARCORE_W32, and GOOGLE, get an empty
            // sidebar. A null provider gets null instead.
            if (dataProvider.ClientCoreType == CoreType.STARCORE_X || dataProvider.ClientCoreType == CoreType.STARCORE_W32 ||
                dataProvider.ClientCoreType == CoreType.GOOGLE)
            {
                return new List<string>();
            }
            // The server-side config list decides membership, while the built-in list decides
            // order and spelling. Example: config [SBHelp.zip] with built-in ids
            // [EXTENSION_ID_REPLACEMENT_PREFIX + SBHelp.zip, SBShop.zip] gives only the prefixed
            // SBHelp.zip id. An empty or missing config list yields an empty result.
            var idList = NetControlInfoCollectionModel.Instance.HasConfNameKeyMapValueList(SuperBrowserCommonShared.ConstantCenter.DataTunnelKeyType.SHOW_PLUGIN_LIST_OF_SIDEBAR);
            if (idList != null && idList.Count > 0)
            {
                // Only a leading prefix is removed in the comparison below, whereas
                // ReducePluginByBrowserRunModel removes the prefix anywhere in the id.
                var plugInList = GetAllBuiltinPlugIDList(dataProvider);
                var plugInIdList = new List<string>();
                if (plugInList != null && plugInList.Count > 0)
                {
                    foreach (var item in plugInList)
                    {
                        // The prefix, where the ID has it, is cut before the comparison.
                        if (idList.Contains(item.StartsWith(PluginDefine.EXTENSION_ID_REPLACEMENT_PREFIX) ? item.Substring(PluginDefine.EXTENSION_ID_REPLACEMENT_PREFIX.Length) : item))
                            plugInIdList.Add(item);
                    }
                }
                return plugInIdList;
            }
            return new List<string>();
        }

        /// <summary>
        /// 获取侧边栏底部内置插件
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetSidebarBottomBuiltinPlugInList(IBrowserDataProvider dataProvider)
        {
            if (dataProvider == null)
                return null;

            // Same rules as GetSidebarBuiltinPlugInList, but reading the
            // SHOW_PLUGIN_LIST_OF_SIDEBAR_BOTTOM key. An id listed under both keys appears in both
            // lists.
            if (dataProvider.ClientCoreType == CoreType.STARCORE_X || dataProvider.ClientCoreType == CoreType.STARCORE_W32 ||
                dataProvider.ClientCoreType == CoreType.GOOGLE)
            {
                return new List<string>();
            }

            var idList = NetControlInfoCollectionModel.Instance.HasConfNameKeyMapValueList(SuperBrowserCommonShared.ConstantCenter.DataTunnelKeyType.SHOW_PLUGIN_LIST_OF_SIDEBAR_BOTTOM);

            if (idList != null && idList.Count > 0)
            {
                var plugInList = GetAllBuiltinPlugIDList(dataProvider);
                var plugInIdList = new List<string>();

                if (plugInList != null && plugInList.Count > 0)
                {
                    foreach (var item in plugInList)
                    {
                        // This is the same prefix cut as the sidebar list.
                        if (idList.Contains(item.StartsWith(PluginDefine.EXTENSION_ID_REPLACEMENT_PREFIX) ? item.Substring(PluginDefine.EXTENSION_ID_REPLACEMENT_PREFIX.Length) : item))
                            plugInIdList.Add(item);
                    }
                }

                return plugInIdList;
            }
            return new List<string>();
        }

        /// <summary>
        /// 获取普通插件列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetNormalPlugInList(SuperBrowserCommonShared.Browser.CoreType coreType, StarBrowseInfo starInfo, bool IsRunWebDriver)
        {
            // The core type picks one of four sources. Only the last branch consults CRMShow and
            // IsRunWebDriver, and only the STARCORE branch rewrites ids through
            // ToDealWithEncardedPluginId.
            if (coreType == CoreType.STARCORE_X || coreType == CoreType.STARCORE_W32)
            {
                // 星核公共扩展插件(无去重错误)
                List<string> starCorePluginList = AdvancedSettingCenterModel.Instance.GetStarCoreExtentionPluginIdFromRegistry() ?? new List<string>();
                //2019-08-13, 屏蔽星核扩展插件上使用超级浏览器资源，如果增加星核扩展插件的话需要修改该模块
                var pluginList = GetAllBuiltinPlugIDList(null, starCorePluginList) ?? new List<string>();

                // GetAllBuiltinPlugIDList returns null for the null provider passed above, so ??
                // gives an empty pluginList. The result is then the registry ids, each rewritten
                // with starInfo.Id, which is read once per registry id.
                if(pluginList !=null&&pluginList.Contains(GetLoginExtensionName()))
                    pluginList.Remove(GetLoginExtensionName());

                foreach (var item in starCorePluginList)
                {
                    string pluginId = NetControlInfoCollectionModel.Instance.ToDealWithEncardedPluginId(item, starInfo.Id);
                    pluginList.Add(pluginId);
                }
                return pluginList;
            }
            else if (coreType == CoreType.SAFARI)
            {
                // This branch needs starInfo and its ClientInfo. The global list is copied with
                // duplicates dropped, keeping each id at its first position. Example: [a, b, a]
                // becomes [a, b].
                if (starInfo == null)
                    return new List<string>();

                List<string> extensionList = SensitiveInfoCollectionATaiwanOfChinaModel.Instance.GetGlobalExtension(starInfo.ClientInfo.UserId);
                if (extensionList == null || extensionList.Count <= 0)
                    return new List<string>();

                List<string> plugInList = new List<string>();
                foreach (var item in extensionList)
                {
                    if (plugInList.Contains(item))
                        continue;
                    plugInList.Add(item);
                }

                return plugInList;
            }
            else if (coreType == CoreType.CHROME)
            {
                // Order is IE-core ids, then Google-core ids, then built-ins (empty here because
                // the provider is null). Distinct keeps the first of each repeated id in that
                // order. The AddRange calls change the list object returned by
                // GetIECoreExtentionPluginIdFromRegistry.
                List<string> IEcorePluginList = AdvancedSettingCenterModel.Instance.GetIECoreExtentionPluginIdFromRegistry() ?? new List<string>();
                List<string> goolePluginList = AdvancedSettingCenterModel.Instance.GetGoogleCoreExtentionPluginIdFromRegistry() ?? new List<string>();

                IEcorePluginList.AddRange(goolePluginList);
                IEcorePluginList.AddRange(GetAllBuiltinPlugIDList(null) ?? new List<string>());
                var idList = IEcorePluginList.Distinct();

                return idList.ToList();
            }
            else
            {
                // Every other core, GLOBALSHOP and SUPPERCORE included, needs starInfo. An empty
                // or missing global list returns an empty list before the core switch below runs,
                // so in that case even SUPPERCORE gets no background plugin.
                if (starInfo == null)
                    return new List<string>();

                // Item2 of UserInfoSimpleRules is read as the CRM permission flag.
                var CRMShow = starInfo.UserInfoSimpleRules.Item2;

                List<string> extensionList = SensitiveInfoCollectionATaiwanOfChinaModel.Instance.GetGlobalExtension(starInfo.ClientInfo.UserId);
                if (extensionList == null || extensionList.Count <= 0)
                    return new List<string>();

                // Remove works on the list GetGlobalExtension returned, so that list object
                // changes too. Remove also drops only the first matching entry.
                if (IsRunWebDriver)
                    extensionList.Remove(SBRPAPlayerName);

                if (!CRMShow)
                    extensionList.Remove(SBCRMPName);

                //目前只在后台暴露了CRM的开关信息，sbconfig中的插件拉取策略受后台数据中的UserInfoSimpleRules影响
                //必须保证插件列表的权限和插件拉取权限一致,防止用户权限配置不一致导致插件卡主
                switch (coreType)
                {
                    // For GLOBALSHOP and SUPPERCORE the filtered list is discarded and replaced by
                    // a fixed one, so only CRMShow matters for them: false gives
                    // [SBBackground.zip], true gives [SBBackground.zip, SBCRM.zip]. The removals
                    // above shape the result only for other cores.
                    case CoreType.GLOBALSHOP:
                    case CoreType.SUPPERCORE:
                        if (!CRMShow)
                        {
                            extensionList = new List<string>() { SBBackgroundPName };
                        }
                        else
                        {
                            extensionList = new List<string>() { SBBackgroundPName, SBCRMPName };
                        }
                        break;

                }
                return extensionList;
            }
        }
        /// <summary>
        /// Returns null when a login page template is active, otherwise the account-login plugin
        /// id. The Chrome entry is checked before the IE entry. The first one that has both a
        /// template web address and a show flag of true ends the search with null. Example: Chrome
        /// {web set, show false} and IE {web set, show true} gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLoginExtensionName()
        {
            //获取账号页面是插件还是模板模式
            Newtonsoft.Json.Linq.JObject chromeLoginInfo = AdvancedSettingCenterModel.Instance.GetPluginExtensionArrayJObject(PluginConst.PLUGIN_ACCOUNTLOGIN, ConstantCenter.Constant.SHOW_IN_CHROME);
            // The login entry must carry a template object, because ToObject is called on it
            // directly. A missing entry throws, and nothing in this method catches it, so callers
            // such as ReducePluginByBrowserRunModel see the exception.
            JToken chromeTemplate = chromeLoginInfo["template"];
            Newtonsoft.Json.Linq.JObject chromeTemplateObject = chromeTemplate.ToObject<JObject>();
            string chromeWebsite = chromeTemplateObject[ConstantCenter.Constant.TemplateWeb]?.ToString();
            JToken showTemplate = chromeTemplateObject[ConstantCenter.Constant.TemplateShow];

            if (chromeWebsite != null&&showTemplate != null)
            {
                bool isShow = (bool)showTemplate;
                if (isShow)
                    return null;
            }


            Newtonsoft.Json.Linq.JObject ieLoginInfo = AdvancedSettingCenterModel.Instance.GetPluginExtensionArrayJObject(PluginConst.PLUGIN_ACCOUNTLOGIN, ConstantCenter.Constant.SHOW_IN_IE);
            JToken ietemplate = ieLoginInfo["template"];
            Newtonsoft.Json.Linq.JObject ieTemplateObject = ietemplate.ToObject<JObject>();
            string ieWebsite = ieTemplateObject[ConstantCenter.Constant.TemplateWeb]?.ToString();
            JToken template = ieTemplateObject[ConstantCenter.Constant.TemplateShow];

            if (ieWebsite != null && template != null)
            {
                bool isShow = (bool)template;
                if (isShow)
                    return null;
            }
            return PluginConst.PLUGIN_ACCOUNTLOGIN;
        }

        /// <summary>
        /// 获取工作台插件列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetWorkbenchPlugInList()
        {
            // Two names, returned in a fresh list on each call.
            List<string> lst = new List<string>
            {
                SBCRMPName,
                SBWorkbenchPName
            };

            return lst;
        }
        // 阿里系插件（星核的模板登录模式下剔除）
        private static List<string> GetAliPlugInList()
        {
            // A single-entry list, rebuilt on each call. ReducePluginByBrowserRunModel adds its
            // contents to the removal set for STARCORE cores in template login mode.
            return new List<string> { SBSearch1688IconAlibabaPNameControlReal.PLUGIN_SEARCH_1688_ICON };
        }
        /// <summary>
        /// 2020.6.14改造升级支持多客户端部署，弹窗串行遍历插件最新状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckAllBuiltinPluginUpadata()
        {
            // Builds a set of expected file names and polls the user root folder until each is
            // present and non-empty, for about fifteen seconds at most. The expected names come
            // from the sidebar list, passed through CreatePluginId. Any exception, including a
            // missing folder, is logged and ends the wait.
            try
            {
                List<string> _xlist = new List<string>();
                var builtinPlugInPathList = GetSidebarBuiltinPlugInList(null);
                if (builtinPlugInPathList != null && builtinPlugInPathList.Count > 0)
                {
                    foreach (string builtinPlugInId in builtinPlugInPathList)
                    {
                        var item = builtinPlugInId;

                        // Each leading prefix is stripped so the bare zip name can be fed to
                        // CreatePluginId. For example, chrome_SBHelp.zip becomes SBHelp.zip.
                        if (item.StartsWith("sb_extension_"))
                        {
                            item = builtinPlugInId.Replace("sb_extension_", "");
                        }

                        if (item.StartsWith("chrome_"))
                        {
                            item = builtinPlugInId.Replace("chrome_", "");
                        }

                        // The literal text "null" is skipped as well. Names CreatePluginId does
                        // not know give null and are not added.
                        if (item != null && item != "null")
                        {
                            // This calls the overload with the provider first. With a null
                            // provider the launch getters return null and CreateId yields
                            // sbs_extension_external, while the Env, Password and Sems names give
                            // their fixed ids.
                            string key = BuiltinPluginModel.CreatePluginId(null, item);
                            if (!string.IsNullOrEmpty(key))
                            {
                                _xlist.Add(key);
                            }

                        }
                    }
                }

                BrowserCWrapper.Instance().LogI("CheckAllBuiltinPluginUpadata", _xlist.Count > 0 ? "已下载全部的插件" : "未下载更新插件文件");

                if (_xlist.Count != 0)
                {
                   // Trace of the wait: cnt starts at 15 and drops after each failed check, and
                   // the loop quits once it goes below zero. That allows at most 16 checks with a
                   // one-second sleep between them, about 15 seconds. The calling thread, such as
                   // Init's, is blocked for that time.
                   int cnt = 15;
                    while (true)
                    {
                        bool _flag = IsPluginUpadataAllFinish(_xlist);

                        if (_flag)
                        {
                            BrowserCWrapper.Instance().LogI("CheckAllBuiltinPluginUpadata", "全部授权已经通过");
                            break;
                        }
                        cnt--;
                        if (cnt < 0)
                        {
                            BrowserCWrapper.Instance().LogI("CheckAllBuiltinPluginUpadata", "超时而已结束线程");
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.DebugWriteException(ex);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPluginUpadataAllFinish(List<string> builtinPlugInList)
        {
            BrowserCWrapper.Instance().LogI("IsPluginUpadataAllFinish", "进入了授权检查");
            bool isAllFinished = true;
            // An empty list returns true without listing the folder. Otherwise the folder must
            // exist, because GetFiles throws DirectoryNotFoundException for a missing one;
            // CheckAllBuiltinPluginUpadata catches and logs that.
            string builtinPluginDir = $"{SuperPathDefine.Get().BrowserUserRootPath(ClientModel.ClientId)}";
            DirectoryInfo d = new DirectoryInfo(builtinPluginDir);

            foreach (var item in builtinPlugInList)
            {
                // The listing is read again for each name, so a file that arrives during the check
                // can still count. A match needs an exact, case-sensitive name and a non-zero
                // size. The first missing name stops the loop and makes the result false.
                FileInfo[] fs = d.GetFiles();
                bool isFound = false;
                foreach (FileInfo _ in fs)
                {
                    //过滤空文件  防止第一次  更新进度界面 进度条变成100%
                    if (_.Length <= 0)
                        continue;
                    if (item == _.Name)
                    {
                        isFound = true;
                        break;
                    }
                }
                if (isFound)
                    continue;
                isAllFinished = false;
                BrowserCWrapper.Instance().LogI("IsPluginUpadataAllFinish", item + " = 尚未授权通过");
                break;
            }
            return isAllFinished;
        }

        //指定界面加载的插件的路径ID映射表用于文件目录被恶意操作时，告知前端最新路径
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> AutoLoadBuiltinPlugin(IBrowserDataProvider dataProvider, JObject pInfo, JObject spInfo, List<string> builtinPlugInList, out bool isSucceed, bool needOthersPlugIn = true)
        {
            // A null provider counts as success with nothing loaded. Otherwise each name becomes
            // one or more descriptors through InitPlugin, and the plugin kind decides which JSON
            // object is passed as spInfo. The list is copied with ToList because the account-login
            // case removes its name from the caller's list while this loop runs.
            if (dataProvider == null)
            {
                isSucceed = true;
                return new List<string>();
            }
            var plugInList = new List<string>();
            foreach (var item in builtinPlugInList.ToList())
            {
                var builtinPlugId = item;
                dataProvider.Logger.Log(TAG, "Toggle =" + builtinPlugId);
                // path holds the out value of the last InitPlugin call for this name. The
                // workbench and to-do names can call InitPlugin several times, and only the final
                // path is recorded in pluginPathUsed below.
                string path = null;
                switch (item)
                {
                    //工作台插件只需关注bCreatePluginInfo=true的插件
                    case SBWorkbenchPName: //账号工作台
                        {
                            // Only entries with bCreatePluginInfo true get their own package name
                            // and a WORKBENCH-prefixed id. Entries without the flag, and elements
                            // that are not objects, fall through to a plain InitPlugin call under
                            // SBWorkbench.zip, with birObj (possibly null) as spInfo.
                            var lst = pInfo[ConstantCenter.FrontEndDataName.workbenchArray] as JArray;
                            if (lst != null)
                            {
                                foreach (var bir in lst)
                                {
                                    var birObj = bir as JObject;
                                    if (birObj != null)
                                    {
                                        bool bCreatePluginInfo = birObj["bCreatePluginInfo"] != null ? (bool)birObj["bCreatePluginInfo"] : false;
                                        if (bCreatePluginInfo)
                                        {
                                            string pluginDir = birObj["pluginDirPath"]?.ToString();
                                            // If an ATTRID value is stored for pluginDir + ".zip",
                                            // InitPlugin gets SBWorkbench.zip; without one it gets
                                            // the entry's own pluginDir.zip. Example:
                                            // pluginDirPath abc looks up abc.zip.
                                            var attrids = dataProvider.DataTunnelConfImp.GetValue(ConstantCenter.DataTunnelKeyType.APPSELECTUSE, ConstantCenter.DataTunnelKeyType.ATTRID, dataProvider.ClientShardId, pluginDir + ".zip");
                                            if (!string.IsNullOrEmpty(attrids))
                                            {
                                                InitPlugin(item, dataProvider, pInfo, birObj, out path);
                                            }
                                            else
                                            {
                                                InitPlugin(pluginDir + ".zip", dataProvider, pInfo, birObj, out path);
                                            }
                                            // The id recorded here is SBWorkbench.WORKBENCH +
                                            // pluginDir, not InitPlugin's return value, which this
                                            // branch does not keep.
                                            plugInList.Add(SBWorkbench.WORKBENCH + pluginDir);
                                            dataProvider.Logger.Log(TAG, $"uuid = {SBWorkbench.WORKBENCH + pluginDir}");

                                            continue;
                                        }
                                    }
                                    // InitPlugin returns null when no template file is found, and
                                    // that null is added to the list as it is.
                                    var id = InitPlugin(item, dataProvider, pInfo, birObj, out path);
                                    plugInList.Add(id);
                                }
                            }
                        }
                        break;
                    case SBTodoName: //自建待办插件赋值
                        {
                            var lst = pInfo[ConstantCenter.FrontEndDataName.todoArray] as JArray;
                            if (lst != null)
                            {
                                foreach (var bir in lst)
                                {
                                    // Each to-do element becomes its own InitPlugin call with that
                                    // element as spInfo. An element that is not an object is
                                    // passed as null.
                                    var id = InitPlugin(item, dataProvider, pInfo, bir as JObject, out path);
                                    plugInList.Add(id);
                                }
                            }
                        }
                        break;
                    default: //其他插件
                        {
                            //先对共用插件做响应处理,放在对应业务插件前面，保证外部插件优先加载
                            switch (item)
                            {
                                case PluginConst.PLUGIN_ACCOUNTLOGIN:
                                    {
                                        // For the login plugin, pInfo itself serves as spInfo. A
                                        // template-type request without filePath is skipped: its
                                        // name leaves the caller's builtinPlugInList and no id or
                                        // path is recorded. The break there leaves only the inner
                                        // switch.
                                        var tmpInfo = pInfo;
                                        string type = tmpInfo["type"]?.ToString();
                                        string filePath = tmpInfo["filePath"]?.ToString();
                                        //如果指定pluginTemplate模板地址且文件找不到，则不会记录路径，重新生成
                                        if (type == ConstantCenter.Constant.TypeTemplateStr && string.IsNullOrEmpty(filePath))
                                        {
                                            builtinPlugInList.Remove(item);
                                            break;
                                        }
                                        var pluginId = InitPlugin(item, dataProvider, pInfo, tmpInfo, out path);
                                        plugInList.Add(pluginId);
                                    }
                                    break;
                                default:
                                    {
                                        // All other names use the caller's spInfo.
                                        var pluginId = InitPlugin(item, dataProvider, pInfo, spInfo, out path);
                                        plugInList.Add(pluginId);
                                    }
                                    break;
                            }
                        }
                        break;
                }
                // An empty path means the last InitPlugin call reported no location, so any
                // earlier entry for this name in pluginPathUsed stays. The lock matches the one
                // InitPlugin takes around SavePluginPath.
                if (!string.IsNullOrEmpty(path))
                {
                    lock (pluginPathUsed)
                    {
                        pluginPathUsed[builtinPlugId] = path;
                    }
                }
            }

            // isSucceed is true on every return. Failures of single plugins show only as null ids
            // in the list, or as exceptions that propagate to the caller.
            isSucceed = true;
            return plugInList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ClearBuiltinPluginUpadata(object fileName)
        {
            try
            {
                // Deletes the package and its .txt and .lzs companions from the user root. Any
                // exception is only logged, including the one Substring throws for a name shorter
                // than four characters.
                string builtinPluginDir = $"{SuperPathDefine.Get().BrowserUserRootPath(ClientModel.ClientId)}";
                if (File.Exists($"{builtinPluginDir}/{fileName}"))
                    File.Delete($"{builtinPluginDir}/{fileName}");

                {
                    // The companion name is made by cutting the last four characters (the dot and
                    // extension) and appending the new one. For example, SBHelp.zip gives
                    // SBHelp.txt and SBHelp.lzs.
                    string fileNameTxt = fileName.ToString().Substring(0, fileName.ToString().Length - 4) + ".txt";
                    if (File.Exists($"{builtinPluginDir}/{fileNameTxt}"))
                        File.Delete($"{builtinPluginDir}/{fileNameTxt}");
                }

                {
                    string fileNameTxt = fileName.ToString().Substring(0, fileName.ToString().Length - 4) + ".lzs";
                    if (File.Exists($"{builtinPluginDir}/{fileNameTxt}"))
                        File.Delete($"{builtinPluginDir}/{fileNameTxt}");
                }
            }
            catch (Exception ex)
            {
                LogUtil.DebugWriteException(ex);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckBuiltinPluginUpadataFinish(object fileName, out string netBuiltinPluginDir, out string netBuiltinPluginPath, out string url)
        {
            netBuiltinPluginDir = null;
            netBuiltinPluginPath = null;
            url = null;

            string builtinPluginDir = $"{SuperPathDefine.Get().BrowserUserRootPath(ClientModel.ClientId)}";
            // File.Exists is false for a directory, so CreateDirectory runs on each call.
            // CreateDirectory does nothing for a folder that already exists.
            if (!File.Exists(builtinPluginDir))
                Directory.CreateDirectory(builtinPluginDir);

            if (File.Exists($"{builtinPluginDir}/{fileName}"))
            {
                netBuiltinPluginDir = builtinPluginDir;
                netBuiltinPluginPath = $"{netBuiltinPluginDir}/{fileName}";
                return true;
            }
            else
            {
                netBuiltinPluginDir = builtinPluginDir;
                // The URL is the update base followed by ?android=more, &req=, the URL-encoded
                // client id, &clientVersion=, the URL-encoded version, &download=, and the file
                // name. The file name is appended without encoding.
                string downloadUrl = NetControlInfoCollectionModel.Instance.GetCurUpdateUrl(Convert.ToInt32(NetworkConst.TcpType.KErrorRepairPluginUpdata));
                string urlAppendInfo = System.Web.HttpUtility.UrlEncode(ClientInfoCollectionModel.Instance.ClientId);
                string downloadItems = $"{downloadUrl}?android=more&req={urlAppendInfo}";
                url = $"{downloadItems}&clientVersion={System.Web.HttpUtility.UrlEncode(ClientInfoCollectionModel.Instance.ClientVersion)}&download={fileName}";
                BrowserCWrapper.Instance().LogI("CheckBuiltinPluginUpadata", "系统更新下载URI :" + url);
                return false;
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CheckBuiltinPluginUpadata(object fileName, object fileDirPath)
        {
            // Hands the package name and the user root path to PluginInfoUpdateTool, which decides
            // whether an update is needed or the zip already exists. This method returns null on
            // every call.
            string path = SuperPathDefine.Get().BrowserUserRootPath(ClientModel.ClientId);
            SuperBrowserControl.Control.PluginInfoUpdateTool.GetInstance().CheckIfNeedUpdateOrPluginZipExist(fileName.ToString(), path);
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreatePluginId(IBrowserDataProvider dataProvider, string pluginName)
        {
            // Maps a package name to an id. Launch-address ids go through CreateId with
            // SUPPERCORE, while Env, Password and Sems have fixed ids. This overload maps
            // SBCRM.zip to the workbench id, whereas the (name, provider) overload further down
            // maps it to the background id, so argument order picks the result. Unlisted names
            // such as SBRPA.zip give null.
            switch (pluginName)
            {
                case BuiltinPluginModel.SBBackgroundPName:
                    return CreateBackgroundPluginId(dataProvider);
                case BuiltinPluginModel.SBShopReportPName:
                    return CreateShopReportPluginId(dataProvider);
                case BuiltinPluginModel.SBHelpPName:
                    return CreateHelpPluginId(dataProvider);
                case BuiltinPluginModel.SBSettingPName:
                    return CreateSettingPluginId(dataProvider);
                case BuiltinPluginModel.SBShopPName:
                    return CreateShopPluginId(dataProvider);
                case BuiltinPluginModel.SBMessagePName:
                    return CreateMessagePluginId(dataProvider);
                case BuiltinPluginModel.SBEnvName:
                    return CreateEnvPluginId(dataProvider);
                case BuiltinPluginModel.SBPasswordPName:
                    return CreatePasswordPluginId(dataProvider);
                case BuiltinPluginModel.SBWorkbenchPName:
                    return CreateWorkbenchPluginId(dataProvider);
                case BuiltinPluginModel.SBCRMPName:
                    return CreateWorkbenchPluginId(dataProvider);
                case BuiltinPluginModel.SBSemsPName:
                    return CreateEcologyPluginId(dataProvider);
                default:
                    return null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateBackgroundPluginId(IBrowserDataProvider dataProvider)
        {
            string path = GetBackgroundPluginLaunch(dataProvider);
            var id = CreateId(path, CoreType.SUPPERCORE);
            return id;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateWorkbenchPluginId(IBrowserDataProvider dataProvider)
        {
            var path = GetWorkbenchPluginLaunch(dataProvider);
            // Which segment CreateId picks depends on how many '/' indexHtmlPath contains. With
            // none, the id is the last segment of the configured workbench root, or ALL-SYSTEM
            // when that segment lacks sbs_.
            var id = CreateId(path, CoreType.SUPPERCORE);
            return id;
        }
        /// <summary>
        /// 业务报表插件ID
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateShopReportPluginId(IBrowserDataProvider dataProvider)
        {
            var path = GetWorkbenchShopReportPluginId(dataProvider);
            var id = CreateId(path, CoreType.SUPPERCORE);
            return id;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateHelpPluginId(IBrowserDataProvider dataProvider)
        {
            var path = GetHelpPluginLaunch(dataProvider);
            // The help address ends in /Scripts/Source/Help/index.html, so CreateId sees Help,
            // which lacks sbs_. The result is therefore sbs_extension_ALL-SYSTEM, or
            // sbs_extension_external for a null provider or a core without plugin pages. The same
            // holds for the settings id with Setting.
            var id = CreateId(path, CoreType.SUPPERCORE);
            return id;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateEcologyPluginId(IBrowserDataProvider dataProvider) //sem资源
        {
            // Fixed id sbs_extension_sems; the provider is not read. The Env and Password ids
            // below follow the same pattern.
            return $"{"sbs_extension_"}{"sems"}";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateSettingPluginId(IBrowserDataProvider dataProvider)
        {
            var path = GetSettingPluginLaunch(dataProvider);
            var id = CreateId(path, CoreType.SUPPERCORE);
            return id;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateShopPluginId(IBrowserDataProvider dataProvider) //报表
        {
            var path = GetShopPluginLaunch(dataProvider);
            // The shop address ends in /report.html#, so the id is the last segment of the
            // configured report root, or ALL-SYSTEM when that segment lacks sbs_.
            var id = CreateId(path, CoreType.SUPPERCORE);
            return id;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateMessagePluginId(IBrowserDataProvider dataProvider)
        {
            var path = GetMessagePluginLaunch(dataProvider);
            // CreateId takes the segment before the last '/', so a '/' inside ClientShardId, which
            // ends the message address, would shift which segment is chosen.
            var id = CreateId(path, CoreType.SUPPERCORE);
            return id;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateEnvPluginId(IBrowserDataProvider dataProvider)
        {
            return $"{"sbs_extension_"}sbenv";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreatePasswordPluginId(IBrowserDataProvider dataProvider)
        {
            return $"{"sbs_extension_"}{ConstantCenter.Constant.PLUGIN_PASSWORD}";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPrefix(CoreType coreType)
        {
            // Three prefixes: SUPPERCORE gives sbs_, GLOBALSHOP gives sbg_, and every other core
            // gives chrome_. CreateId checks segments against it, and SavePluginPath uses all
            // three to write one key per prefix.
            switch (coreType)
            {
                case CoreType.SUPPERCORE:
                    return "sbs_";
                case CoreType.GLOBALSHOP:
                    return "sbg_";
                default:
                    return "chrome_";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreatePluginUrl(IBrowserDataProvider dataProvider, string callback)
        {
            // Builds the script-center query address from the configured root, "/", QUERY, and
            // ?r=QUERY_SCRIPT, followed by optional parameters. callback, shardPath and
            // clientAppId are URL-encoded, while clientId, appId and version are inserted as they
            // are. Example: a null provider and callback "a b" give
            // root/QUERY?r=QUERY_SCRIPT&callback=a+b.
            var scriptCenterConf = SoftwareConfigCenterModel.Instance.GetValue(ScriptCenter.SCRIPT_CENTER);
            string Url = $"{scriptCenterConf}/{ConstantCenter.Constant.QUERY}";
            //appID 分享需要
            string query = $"?r={ConstantCenter.Constant.QUERY_SCRIPT}" +
                          (!string.IsNullOrEmpty(callback) ? $"&callback={System.Web.HttpUtility.UrlEncode(callback)}" : string.Empty) +
                (dataProvider != null ? $"&shardPath={System.Web.HttpUtility.UrlEncode(dataProvider.ShardUniqId)}" : string.Empty) +
                (dataProvider != null ? $"&clientId={dataProvider.ClientShardId}" : string.Empty) +
                (dataProvider != null ? $"&appId={dataProvider.ClientShardIdBase64}" : string.Empty) +
                (dataProvider != null ? $"&clientAppId={System.Web.HttpUtility.UrlEncode(dataProvider.ClientShardIdFormatBase64)}" : string.Empty) +
                (dataProvider != null ? $"&version={dataProvider.ClientVersion}" : string.Empty);

            return $"{Url}{query}";
        }
        /// <summary>
        /// 根据当前插件ID获取保存在本地的路径
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPluginPath(string pluginName, IBrowserDataProvider dataProvider)
        {
            // Calls the (name, provider) overload, then looks the id up in the PluginPath table,
            // giving null when it is not there. Here SBCRM.zip resolves under the background id.
            var pluginId = CreatePluginId(pluginName, dataProvider);  // 通过pluginname 生成pluginID
            string path;
            if (!PluginPath.Get().TryGetValue(pluginId, out path))  // 通过plugin 获取插件路径
                return null;
            return path;
        }
        /// <summary>
        /// 根据当前内置插件名称字段，获取内置插件的ID
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreatePluginId(string pluginName, IBrowserDataProvider dataProvider)
        {
            // Same mapping as the earlier overload, except that SBCRM.zip goes to
            // CreateBackgroundPluginId.
            switch (pluginName)
            {
                case BuiltinPluginModel.SBBackgroundPName:
                    return CreateBackgroundPluginId(dataProvider);
                case BuiltinPluginModel.SBWorkbenchPName:
                    return CreateWorkbenchPluginId(dataProvider);
                case BuiltinPluginModel.SBShopReportPName:
                    return CreateShopReportPluginId(dataProvider);
                case BuiltinPluginModel.SBHelpPName:
                    return CreateHelpPluginId(dataProvider);
                case BuiltinPluginModel.SBSettingPName:
                    return CreateSettingPluginId(dataProvider);
                case BuiltinPluginModel.SBShopPName:
                    return CreateShopPluginId(dataProvider);
                case BuiltinPluginModel.SBMessagePName:
                    return CreateMessagePluginId(dataProvider);
                case BuiltinPluginModel.SBEnvName:
                    return CreateEnvPluginId(dataProvider);
                case BuiltinPluginModel.SBPasswordPName:
                    return CreatePasswordPluginId(dataProvider);
                case BuiltinPluginModel.SBCRMPName:
                    return CreateBackgroundPluginId(dataProvider);
                case BuiltinPluginModel.SBSemsPName:
                    return CreateEcologyPluginId(dataProvider);
                default:
                    return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWorkbenchPluginLaunch(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            // The launch address getters below return null for a null provider, and for any core
            // other than SUPPERCORE or GLOBALSHOP; CreateId then gives the external id.
            bool bLoginPluginUse = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);

            bPlugIn = bLoginPluginUse;
            String path = null;
            if (bPlugIn)
            {
                // GLOBALSHOP gets indexHtmlPath_GLOBAL under the same workbench root, while
                // SUPPERCORE gets indexHtmlPath.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        {
                            var launchTable = SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH); //工作台插件启动页
                            path = ($"{launchTable}/{ConstantCenter.Constant.indexHtmlPath}");
                        }
                        break;
                    case CoreType.GLOBALSHOP:
                        path = (SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH) + "/" + ConstantCenter.Constant.indexHtmlPath_GLOBAL);
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}";
                        break;
                }
            }
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWorkbenchPluginPWManage(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);

            bPlugIn = b;


            String path = null;

            if (bPlugIn)
            {
                // GLOBALSHOP gets pwManageHtmlPath_GLOBAL and SUPPERCORE gets pwManageHtmlPath,
                // both under the workbench root.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.pwManageHtmlPath;
                        break;
                    case CoreType.GLOBALSHOP:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.pwManageHtmlPath_GLOBAL;
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.pwManageHtmlPath;
                        break;
                }
            }

            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetShopPluginLaunch(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);

            bPlugIn = b;

            String path = null;

            if (bPlugIn)
            {
                // Both allowed cores get the same report.html# address under the report root.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_REPORT_CONF_PATH)}/report.html#";
                        break;
                    case CoreType.GLOBALSHOP:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_REPORT_CONF_PATH)}/report.html#";
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_REPORT_CONF_PATH)}/report.html#";
                        break;
                }
            }
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetShopPluginHost(IBrowserDataProvider dataProvider)
        {
            // Unlike the launch getters, this needs no provider and applies no core check. It
            // returns the report root with a trailing slash for any input.
            string path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_REPORT_CONF_PATH)}/";
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHelpPluginLaunch(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);
            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // GLOBALSHOP takes the default arm, which builds the same help address as
                // SUPPERCORE.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_HELP_CONF_PATH)}/Scripts/Source/Help/index.html";
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_HELP_CONF_PATH)}/Scripts/Source/Help/index.html";
                        break;
                }
            }
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSettingPluginLaunch(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);
            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // GLOBALSHOP takes the default arm, which gives the same settings page under the
                // system root.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_SYS_CONF_PATH)}/Scripts/Source/Setting/index.html";
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_SYS_CONF_PATH)}/Scripts/Source/Setting/index.html";
                        break;
                }
            }
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMessagePluginLaunch(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);
            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // The message page gets ClientShardId as its message value, whereas the background
                // pages below use ClientId.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_MESSAGE_WORKBENCH_CONF_PATH)}/workbench.html#notice?seqId=0&message={dataProvider.ClientShardId}";
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_MESSAGE_WORKBENCH_CONF_PATH)}/workbench.html#notice?seqId=0&message={dataProvider.ClientShardId}";
                        break;
                }
            }
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetEnvPluginLaunch(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);

            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // Both allowed cores get indexHtmlPath under the env root. CreateEnvPluginId does
                // not use this address; it returns a fixed id.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_ENV_INDEX_HTML_ROOT)}/{ConstantCenter.Constant.indexHtmlPath}";
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_ENV_INDEX_HTML_ROOT)}/{ConstantCenter.Constant.indexHtmlPath}";
                        break;
                }
            }

            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWorkbenchPluginExtensionManagement(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);

            bPlugIn = b;

            String path = null;

            if (bPlugIn)
            {
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        // Every allowed core gets extesionManagerPath under the system root.
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_SYS_CONF_PATH)}" + "/" + ConstantCenter.Constant.extesionManagerPath;
                        break;
                    case CoreType.GLOBALSHOP:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_SYS_CONF_PATH)}" + "/" + ConstantCenter.Constant.extesionManagerPath;
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_SYS_CONF_PATH)}" + "/" + ConstantCenter.Constant.extesionManagerPath;
                        break;
                }
            }

            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWorkbenchPluginApplications(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);

            bPlugIn = b;

            String path = null;

            if (bPlugIn)
            {
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        // Every allowed core gets pluginInstallToolHtmlPath under the workbench
                        // root.
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.pluginInstallToolHtmlPath;
                        break;
                    case CoreType.GLOBALSHOP:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.pluginInstallToolHtmlPath;
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.pluginInstallToolHtmlPath;
                        break;
                }
            }

            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBackgroundPluginNewTab(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);
            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // Builds the same CRM address as GetBackgroundPluginLaunch for both allowed cores.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_CRM_CONF_PATH)}/crm.html#notice?seqId=0&message={dataProvider.ClientId}";
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_CRM_CONF_PATH)}/crm.html#notice?seqId=0&message={dataProvider.ClientId}";
                        break;
                }
            }
            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBackgroundPluginLaunch(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);
            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // CreateBackgroundPluginId feeds this address to CreateId. The message value here
                // is ClientId, not the shard id used by the message page.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        // 超级浏览器CRM地址
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_CRM_CONF_PATH)}/crm.html#notice?seqId=0&message={dataProvider.ClientId}";
                        break;
                    default:
                        // 绿色版、专属版CRM地址
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_CRM_CONF_PATH)}/crm.html#notice?seqId=0&message={dataProvider.ClientId}";
                        break;
                }
            }
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBackgroundPluginQuickStart(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);
            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // Uses a fixed host literal instead of configuration, so the configured CRM root
                // has no effect here. The provider only decides which cores get an address.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{"http://crm-host.example:8080"}/crm.html#crm/quickStart/index?taminghisttrykov1662ap=1";
                        break;
                    default:
                        path = $"{"http://crm-host.example:8080"}/crm.html#crm/quickStart/index?taminghisttrykov1662ap=1";
                        break;
                }
            }
            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPasswordPluginApplications(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bPlugIn = true;

            String path = null;
            // Any non-null provider gets an address, not only SUPPERCORE and GLOBALSHOP.
            // SUPPERCORE gets SBPassword.zip under Chrome/Extensions in the user root of
            // ClientModel.ClientId, and every other core gets the configured password path.
            if (bPlugIn && dataProvider != null)
            {
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        // 超级浏览器
                        path = $"{SuperPathDefine.Get().BrowserUserRootPath(ClientModel.ClientId)}/Chrome/Extensions/{BuiltinPluginModel.SBPasswordPName}";
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_PASSWORD_CONF_PATH)}";
                        break;
                }
            }

            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWorkbenchPluginSpeedup(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);

            bPlugIn = b;

            String path = null;

            if (bPlugIn)
            {
                // Every allowed core gets browserAppSpeedupPath under the workbench root.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.browserAppSpeedupPath;
                        break;
                    case CoreType.GLOBALSHOP:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.browserAppSpeedupPath;
                        break;
                    default:
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_CONF_PATH)}" + "/" + ConstantCenter.Constant.browserAppSpeedupPath;
                        break;
                }
            }

            return path;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWorkbenchShopReportPluginId(IBrowserDataProvider dataProvider)
        {
            bool bPlugIn = true;
            bool b = dataProvider == null ? false : (dataProvider.ClientCoreType == CoreType.SUPPERCORE || dataProvider.ClientCoreType == CoreType.GLOBALSHOP);
            bPlugIn = b;

            String path = null;
            if (bPlugIn)
            {
                // Both cores get the configured shop-report root, "/", and shopReportHtmlPath.
                // CreateShopReportPluginId passes this address to CreateId.
                switch (dataProvider.ClientCoreType)
                {
                    case CoreType.SUPPERCORE:
                        // 超级浏览器
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_SHOP_REPORT_CONF_PATH)}/{ConstantCenter.Constant.shopReportHtmlPath}";
                        break;
                    default:
                        // 绿色版、专属版
                        path = $"{SoftwareConfigCenterModel.Instance.GetValue(SuperPathDefine.SB_WORKBENCH_SHOP_REPORT_CONF_PATH)}/{ConstantCenter.Constant.shopReportHtmlPath}";
                        break;
                }
            }
            return path;
        }

        /// <summary>
        /// 初始化一个内置插件，生成插件信息并记录插件路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string InitPlugin(string pluginZip, IBrowserDataProvider dataProvider, JObject pInfo, JObject spInfo, out string pluginPath)
        {
            // Resolves where a plugin lives and watches that folder. When the plugin is not found
            // installed, it builds the template from the file at that path and registers it in
            // PluginPath and wc_plugin_path.txt. It returns a JSON descriptor, or null when no
            // template file exists.
            string pluginTemplate;
            var pluginZipFileInfo = new JArray();

            bool isInstalled = false;
            string _pluginPath;
            //独享核心不启用更新插件机制
            if(DatCode9527FromSuperbsWatchdog.Instance.IsLocalWhiteList(dataProvider) || !DatCode9527FromSuperbsWatchdog.Instance.HasWatched())
            {
                _pluginPath = SuperPathDefine.Get().BrowserUserRootPath(dataProvider.ClientShardId);
            }
            else
            {
                //获取客户端插件缓存地址
                _pluginPath = GetPluginPath(pluginZip, dataProvider);
                //插件目录是否存在
                isInstalled = CheckPluginPath(_pluginPath, pluginZipFileInfo);
            }

            pluginPath = _pluginPath;

            // Path.GetDirectoryName gives null for a null path, and AddFileWatch then returns at
            // once. For the user-root folder path the watcher goes on its parent folder.
            AddFileWatch(Path.GetDirectoryName(pluginPath), pluginZip);

            if (!isInstalled)
            {
                // File.Exists is false for directories, so txt is read only when _pluginPath names
                // a file. A folder path, or no path, ends in the logged null return below.
                string txt = File.Exists(_pluginPath) ? BrowserUtilTool.SBReadStringFromFile(_pluginPath) : null;
                if (txt != null)
                {
                    dataProvider.Logger.Log("InitPlugin", $"_pluginPath = {_pluginPath}");
                    dataProvider.Logger.Log("InitPlugin", "插件路径有效");

                    //初始化的时候读取插件模板路径配置
                    switch (pluginZip)
                    {
                        case ConstantCenter.ExtensionResource.ACCOUNT_PLUGIN:
                            // For the account plugin the text read from disk is not used. The
                            // template comes from spInfo through GetPluginTemplateString, or the
                            // default account text when spInfo is null or that call returns null.
                            pluginTemplate = spInfo==null? PluginDefine.DEFAULT_TEMPLATE_TEXT_ACCOUNT: SoftwareConfigCenterModel.Instance.GetPluginTemplateString(spInfo, dataProvider) ?? PluginDefine.DEFAULT_TEMPLATE_TEXT_ACCOUNT;
                            dataProvider.Logger.Log("InitPlugin", $"pluginTemplate = {pluginTemplate}");
                            break;
                        case BuiltinPluginModel.SBCRMPName:
                            pluginTemplate = txt;
                            dataProvider.Logger.Log("InitPlugin", $"加载CRM pluginTemplate = {pluginTemplate}");
                            break;
                        default:
                            pluginTemplate = txt;
                            dataProvider.Logger.Log("InitPlugin", $"pluginTemplate = {pluginTemplate}");
                            break;
                    }
                    switch (pluginZip)
                    {
                        case BuiltinPluginModel.SBWorkbenchPName:
                            // The workbench package passes null as spInfo, so CreatePluginInfo
                            // cannot fall back to spInfo's pluginArray or copy its button fields.
                            // newPath equals the path given, so pluginPath keeps its value and
                            // PluginPath.Add records it under the shard id and the zip's file
                            // name.
                            CreatePluginInfo(pInfo, null, pluginTemplate, pluginPath, false, out pluginPath);
                            PluginPath.Add(dataProvider.ClientShardId, pluginPath, Path.GetFileName(pluginZip));
                            break;
                        default:
                            CreatePluginInfo(pInfo, spInfo, pluginTemplate, pluginPath, false, out pluginPath);
                            PluginPath.Add(dataProvider.ClientShardId, pluginPath, Path.GetFileName(pluginZip));
                            break;
                    }


                    // 记录已经使用的插件zip包
                    lock (pluginPathUsed)
                    {
                        // SavePluginPath runs under the pluginPathUsed lock, which serializes its
                        // read-modify-write of wc_plugin_path.txt with other InitPlugin calls
                        // holding the same dictionary.
                        SavePluginPath(pluginZip, pluginPath, pluginZipFileInfo);
                    }
                }
                else//内置插件没有打包
                {
                    dataProvider.Logger.Log("InitPlugin", "目录文件路径为空");
                    return null;
                }
            }
            // Clear runs whenever a descriptor is returned, installed or not, emptying
            // pluginPathUsed, fileWatchDic and sbconfigDic. A later AddFileWatch for the same
            // folder then finds no key. AutoLoadBuiltinPlugin writes pluginPathUsed after this
            // returns, so that entry lasts until the next InitPlugin.
            BuiltinPluginModel.Clear();
            return JsonConvert.SerializeObject(new
            {
                pluginPath = $"{pluginPath}".Replace("\\", "/"),
                SBHGetVersion = pInfo["SBHGetVersion"],
                SBHQueryMid = pInfo["SBHQueryMid"],
                SBHRequestData = pInfo["SBHRequestData"],
                SBHQueryBackup = pInfo["SBHQueryBackup"],
                SBHMsgPV = pInfo["SBHMsgPV"],
                SBHMd5Mid = pInfo["SBHMd5Mid"],
                pluginName = pluginZip.Replace("sbs_", string.Empty).Replace("sbg_", string.Empty).Replace("chrome_", string.Empty)
            }, Formatting.None, new JsonSerializerSettings
            {
                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasWatch(string path)
        {
            lock (fileWatchDic)
            {
                // Takes the same lock as AddFileWatch and RemoveWatch, so the answer reflects
                // their completed updates.
                return fileWatchDic.ContainsKey(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasInstall(string path)
        {
            lock (fileWatchDic)
            {
                // Performs exactly the HasWatch lookup: a folder counts as installed while a
                // watcher key is registered for it.
                return fileWatchDic.ContainsKey(path);
            }
        }

        /// <summary>
        /// 监控插件配置目录
        /// </summary>
        /// <param name="installPath"></param>
        /// <param name="name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddFileWatch(string installPath, string name)
        {
            // Installs at most one watcher per folder string. Keys compare ordinally, so the same
            // folder spelled with other slashes or letter case gets a second watcher.
            if (string.IsNullOrEmpty(installPath))
                return;
            if (!Directory.Exists(installPath))
                return;
            if (HasWatch(installPath))
                return;
            //保证不管哪个插件，监控目录仅添加一次
            var key = installPath;
            lock (fileWatchDic)
            {
                // A null value is stored before the watcher exists, so HasWatch already reports
                // the folder. The watcher object itself is not kept in the map.
                fileWatchDic[key] = null;
            }
            // Creation time, directory names and file names are watched. A content write alone
            // does not raise Changed under this filter.
            var fileWatch = new FileSystemWatcher()
            {
                Path = installPath, // Initialize the path that has to be monitored.
                NotifyFilter = (NotifyFilters.CreationTime | NotifyFilters.DirectoryName | NotifyFilters.FileName), // Initialize what has to be monitored.
                EnableRaisingEvents = true // Begin watching.
            };

            // Each handler first disables the watcher to stop further notifications, then runs
            // RemoveWatch on the thread pool, so the watcher callback is not held for the roughly
            // seven seconds RemoveWatch takes. Events already in flight may still call RemoveWatch
            // again.
            fileWatch.Created += delegate
            {
                BrowserCWrapper.Instance().Log("FileWatch", "目录文件创建:" + installPath);
                fileWatch.EnableRaisingEvents = false;
                Task.Run(() => { RemoveWatch(installPath); });
            };

            fileWatch.Renamed += delegate
            {
                BrowserCWrapper.Instance().Log("FileWatch", "插件文件重命名:" + installPath);
                fileWatch.EnableRaisingEvents = false;
                Task.Run(() => { RemoveWatch(installPath); });
            };

            fileWatch.Changed += delegate
            {
                BrowserCWrapper.Instance().Log("FileWatch", "插件目录发生改变:" + installPath);
                fileWatch.EnableRaisingEvents = false;
                Task.Run(() => { RemoveWatch(installPath); });
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveWatch(object installPath)
        {
            lock (fileWatchDic)
            {
                // Dropping the key lets a later AddFileWatch install a new watcher for this
                // folder; the disabled watcher is not reused.
                if (fileWatchDic.ContainsKey((string)installPath))
                    fileWatchDic.Remove((string)installPath);
            }
            // The program's folder (the domain's base: a hosted AppDomain has no entry assembly).
            var execName = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            // Twenty-one package names, each with a matching case below. Every one gets a
            // background thread calling CheckBuiltinPluginUpadata with its name and a folder under
            // plugins/. Help and RPA share the folder named by ConstantCenter.Constant.ALL.
            var builtinPlugInList = new List<string>(new string[] { PluginConst.PLUGIN_ACCOUNTLOGIN, SBSearch1688IconAlibabaPNameControlReal.PLUGIN_SEARCH_1688_ICON, SBBackgroundPName, SBCRMPName, SBWorkbenchPName, SBShopReportPName, SBHelpPName, SBSemsPName, SBSettingPName, SBMessagePName, SBEcologyPName, SBPasswordPName, SBShopPName, SBRPAName, SBRPAEditorName, SBEnvName, SBRPAPlayerName, SBTodoName, SBShieldName, SBLinkFox ,SBUpdate});
            foreach (var item in builtinPlugInList)
            {
                switch (item)
                {
                    case BuiltinPluginModel.SBBackgroundPName://CRM
                        // Each lambda captures item. Since C# 5 a foreach variable is fresh per
                        // iteration, so every thread sees its own name.
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/crm"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBCRMPName://CRM
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/ClothingWarehouseExtension"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBWorkbenchPName://工作台
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/workbench"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBShopReportPName:// 业务报表
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/report"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBHelpPName://帮助中心
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/{ConstantCenter.Constant.ALL}"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBSemsPName:
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sems"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBSettingPName://系统设置
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/setting"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBMessagePName://消息插件
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/message"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBEcologyPName://链链计划
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/ecologyExtension"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBPasswordPName://密码插件
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbpassword"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBUpdate://系统更新插件
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbupdate"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBShopPName://店铺报表
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/shop"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBRPAName://RPA
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/{ConstantCenter.Constant.ALL}"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBRPAEditorName://RPA编辑器
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbrpaeditor"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBEnvName://智能运营
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbrpaenv"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBRPAPlayerName://RPA解释器
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbrpaplayer"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBTodoName://自建待办
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbtodo"); }) { IsBackground = true }.Start();
                        break;
                    //2022.9.1，超级浏览器屏蔽、超连狐
                    case BuiltinPluginModel.SBShieldName:
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbshield"); }) { IsBackground = true }.Start();
                        break;
                    case BuiltinPluginModel.SBLinkFox:
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sblinkfox"); }) { IsBackground = true }.Start();
                        break;
                    case PluginConst.PLUGIN_ACCOUNTLOGIN:
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/accountlogin"); }) { IsBackground = true }.Start();
                        break;
                    case SBSearch1688IconAlibabaPNameControlReal.PLUGIN_SEARCH_1688_ICON:
                        new Thread(() => { CheckBuiltinPluginUpadata(item, $"{execName}/plugins/sbsearch1688"); }) { IsBackground = true }.Start();
                        break;
                }

                // The 333 ms pause runs after every name, so starting all threads takes about 21 ×
                // 333 = 6993 ms. IsBackground keeps these threads from holding the process open.
                Thread.Sleep(333);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SavePluginPath(object zip, object pluginPath, object fileInfoArr)
        {
            BrowserCWrapper.Instance().Log("SavePluginPath", $"zip:{zip}");
            BrowserCWrapper.Instance().Log("SavePluginPath", $"pluginPath:{pluginPath}");
            // Only updates an existing wc_plugin_path.txt in the document root whose content is a
            // JSON object. A missing or unreadable file, or content that is not an object, leaves
            // the disk untouched.
            var path = $"{SuperPathDefine.Get().DocumentRootPath()}/wc_plugin_path.txt";
            if (File.Exists(path))
            {
                var sreader = BrowserUtilTool.SBReadStringFromFile(path);
                if (sreader != null)
                {
                    var data = JsonConvert.DeserializeObject<JToken>(sreader);
                    if (data == null)
                        return;
                    Console.WriteLine($"SavePluginPath data:{data}");
                    if (!(data is JObject))
                        return;

                    //插件列表中json格式是chrome_zippath
                    (data as JObject).Remove(BuiltinPluginModel.GetPrefix(CoreType.CHROME) + zip);
                    (data as JObject).Remove(BuiltinPluginModel.GetPrefix(CoreType.SUPPERCORE) + zip);
                    (data as JObject).Remove(BuiltinPluginModel.GetPrefix(CoreType.GLOBALSHOP) + zip);
                    //复数核心
                    (data as JObject).Remove(BuiltinPluginModel.GetPrefix(CoreType.CHROME) + zip + ".zip");
                    (data as JObject).Remove(BuiltinPluginModel.GetPrefix(CoreType.SUPPERCORE) + zip + ".zip");
                    (data as JObject).Remove(BuiltinPluginModel.GetPrefix(CoreType.GLOBALSHOP) + zip + ".zip");

                    (data as JObject)[BuiltinPluginModel.GetPrefix(CoreType.CHROME) + $"{zip}.zip"] = pluginPath?.ToString();
                    (data as JObject)[BuiltinPluginModel.GetPrefix(CoreType.SUPPERCORE) + $"{zip}.zip"] = pluginPath?.ToString();
                    (data as JObject)[BuiltinPluginModel.GetPrefix(CoreType.GLOBALSHOP) + $"{zip}.zip"] = pluginPath?.ToString();

                    // Other keys in the file are kept. For zip SBHelp.zip, the keys chrome_, sbs_
                    // and sbg_ followed by SBHelp.zip and by SBHelp.zip.zip are removed. Then
                    // chrome_SBHelp.zip.zip, sbs_SBHelp.zip.zip and sbg_SBHelp.zip.zip are set to
                    // the path, because ".zip" is appended to the name as given.
                    BrowserUtilTool.SBWriteStringToFile(JsonConvert.SerializeObject(data), path);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CancellationTokenSource TimingCheckPluginPathList(List<string> builtinPlugInPathList, Action<string> onCheckFailure)
        {
            // A null or empty list, or a null callback, starts no loop and returns null. Otherwise
            // the result of StartCheckPluginFileLoop is passed back to the caller unchanged.
            if (builtinPlugInPathList == null || builtinPlugInPathList.Count <= 0)
                return null;
            if (onCheckFailure == null)
                return null;

            //插件文件定时检查任务
            return PluginCetralModel.Instance.StartCheckPluginFileLoop(builtinPlugInPathList, onCheckFailure);
        }
        /// <summary>
        /// 检查插件路径列表中本地目录路径是否存在，如果存在，则检查md5是否相等
        /// </summary>
        /// <param name="pluginPath">当前认为客户端本机存储的插件路径</param>
        /// <param name="fileInfoArr">文件列表</param>
        /// <param name="outLog">是否输出日志</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPluginPath(string pluginPath, JArray fileInfoArr = null, bool outLog = false)
        {
            // Returns true only when the folder exists and every manifest entry, except readme.txt
            // and non-objects, is present with its listed size and MD5. A path naming a file is
            // checked through its parent folder.
            if (String.IsNullOrEmpty(pluginPath))
                return false;

            string installDirPath;
            if (Directory.Exists(pluginPath))
            {
                installDirPath = pluginPath;
            }
            else
            {
                installDirPath = Path.GetDirectoryName(pluginPath);
            }

            if (!installDirPath.DirIsExist())
            {
                BrowserUtilTool.BrowserLogW(TAG, "检查插件路径 应为目录的路径不存在:" + installDirPath);
                return false;
            }

            // With no manifest at all the result is false even when the folder exists. An empty
            // manifest gives true, which is how InitPlugin uses this method.
            if (fileInfoArr == null)
                return false;

            if (outLog)
            {
                BrowserUtilTool.BrowserLog(TAG, "检查插件路径 检查插件存在不存在 installDirPath存在:" + installDirPath);
            }

            // Returns true for any reason to reject an entry: an empty name, a missing file, a
            // missing md5, a wrong size, a wrong hash, or an exception while reading the fields.
            // The file is looked for directly in installDirPath, joined with a backslash.
            bool FileNotMatch(string curName, JObject jdObj)
            {
                if (string.IsNullOrEmpty(curName))
                {
                    if (outLog)
                    {
                        BrowserUtilTool.BrowserLogW(TAG, "jobj.filename不存在");
                    }
                    return true;
                }

                if (outLog)
                {
                    BrowserUtilTool.BrowserLog(TAG, "文件匹配:" + curName);
                }

                var fileParantPath = installDirPath;

                var inPath = $@"{fileParantPath}\{curName}";

                if (outLog)
                {
                    BrowserUtilTool.BrowserLog(TAG, "inPath:" + inPath);
                }

                if (!File.Exists(inPath))
                {
                    if (outLog)
                    {
                        BrowserUtilTool.BrowserLogW(TAG, "文件不存在:" + inPath);
                    }
                    return true;
                }

                string jasonMd5 = string.Empty;

                // filesize starts at -1, which no file length equals. An entry without an integer
                // filesize therefore fails, including a size stored as a JSON string.
                long jsonfilesize = -1;

                try
                {
                    var jasonMd5Token = jdObj["md5"];
                    if (jasonMd5Token != null)
                        jasonMd5 = jasonMd5Token.ToString();

                    var filesizeToken = jdObj["filesize"];
                    if (filesizeToken != null && filesizeToken.Type == JTokenType.Integer)
                    {
                        jsonfilesize = (long)filesizeToken;
                    }
                }
                catch (Exception ex)
                {
                    BrowserUtilTool.BrowserLogW(TAG, ex.ToString());
                    return true;
                }

                if (outLog)
                {
                    BrowserUtilTool.BrowserLog(TAG, "jasonMd5:" + jasonMd5);
                }

                if (string.IsNullOrEmpty(jasonMd5))
                {
                    if (outLog)
                    {
                        BrowserUtilTool.BrowserLogW(TAG, "jobj[\"md5\"]匹配失败" + jasonMd5);
                    }
                    return true;
                }

                FileInfo fileInfo = new FileInfo(inPath);

                if (outLog)
                {
                    BrowserUtilTool.BrowserLog(TAG, "fileInfo.Length:" + fileInfo.Length);
                    BrowserUtilTool.BrowserLog(TAG, "jsonfilesize:" + jsonfilesize);
                }

                // The size check comes before hashing, so a file with the wrong size is rejected
                // without being read. Size and MD5 failures are logged even when outLog is false.
                if (jsonfilesize != fileInfo.Length)
                {
                    BrowserUtilTool.BrowserLogW(TAG, "文件大小匹配失败");
                    return true;
                }

                if (outLog)
                {
                    BrowserUtilTool.BrowserLog(TAG, "ComputeMD5(inPath):" + BrowserUtilTool.ComputeMD5(inPath));
                }

                // The MD5 texts are compared as exact strings, so the manifest value must match
                // ComputeMD5's letter case. Example: {filename a.js, md5 m, filesize 120} passes
                // for a 120-byte a.js whose hash is m.
                if (BrowserUtilTool.ComputeMD5(inPath) != jasonMd5)
                {
                    BrowserUtilTool.BrowserLogW(TAG, BrowserUtilTool.ComputeMD5(inPath) + "文件md5匹配失败");
                    return true;
                }

                return false;
            }

            foreach (var item in fileInfoArr)
            {
                var jdObj = item as JObject;

                if (jdObj == null)
                {
                    BrowserUtilTool.BrowserLogW(TAG, "文件信息中包含null项目");
                    continue;
                }

                string curName = jdObj["filename"] == null ? string.Empty : jdObj["filename"].ToString();

                // readme.txt entries are skipped by exact, case-sensitive name.
                if (curName == "readme.txt")
                    continue;

                if (FileNotMatch(curName, jdObj))
                {
                    BrowserUtilTool.BrowserLogW(TAG, "存在文件不存在或者不匹配:" + curName);
                    return false;
                }
            }

            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string AESDecryptString(object data)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string AESEncryptString(object data)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPathPluginId(object path)
        {
            return null;
        }
        /// <summary>
        /// 生成PluginInfo中的插件列表数据
        /// </summary>
        /// <param name="pInfo"></param>
        /// <param name="pluginTemplate"></param>
        /// <param name="path"></param>
        /// <param name="isDisable"> 是否有禁用，一般是false，插件管理除外</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreatePluginInfo(JObject pInfo, JObject spInfo, string pluginTemplate, string path, bool isDisable, out string newPath)
        {
            // Produces the plugin-list JSON for one plugin. It chooses among pluginTemplate, the
            // request's RecommandPluginArray, workbench entries and spInfo, then patches the
            // chosen object, and newPath equals path on every return. requestIdString is the file
            // name without extension: C:/p/abc.json gives abc.
            var requestIdString = Path.GetFileNameWithoutExtension(path); // 取文件名，去掉后缀

            JArray templatePluginArray = null;
            bool clearShowList = false;
            if (pInfo.ContainsKey(ConstantCenter.FrontEndDataName.RecommandPluginArray))
            {
                //pInfo[ConstantCenter.FrontEndDataName.RecommandPluginArray] 必须是JArray或者为空
                templatePluginArray = pInfo[ConstantCenter.FrontEndDataName.RecommandPluginArray] as JArray;

                // A RecommandPluginArray that is not already an array is parsed from its string
                // form. A parse failure is only logged and leaves templatePluginArray null.
                if (templatePluginArray == null && pInfo[ConstantCenter.FrontEndDataName.RecommandPluginArray] != null)
                {
                    string jsonString = pInfo[ConstantCenter.FrontEndDataName.RecommandPluginArray].ConvertToString();
                    try
                    {
                        templatePluginArray = JArray.Parse(jsonString);
                    }
                    catch (Exception ex)
                    {
                        BrowserCWrapper.Instance().LogI(nameof(CreatePluginInfo), ex.Message);
                    }
                    
                }
                // clearShowList is read only when RecommandPluginArray is present. It needs a true
                // ClearShowPluginList and a non-empty array, and then pluginTemplate is returned
                // untouched.
                clearShowList = pInfo.ContainsKey(ConstantCenter.FrontEndDataName.ClearShowPluginList) ? ((bool)pInfo[ConstantCenter.FrontEndDataName.ClearShowPluginList] && templatePluginArray != null && templatePluginArray.Count>0) : false;
            }
            
            if(clearShowList)
            {
                newPath = path;
                return pluginTemplate;
            }

            // Paths containing sbs_ take the workbench branch. The caller's pluginTemplate is
            // discarded and rebuilt from pInfo's flagged workbench entries followed by the
            // template array.
            if (path.Contains("sbs_"))
            {
                //这里处理工作台数据
                var workbenchArray = pInfo[ConstantCenter.FrontEndDataName.workbenchArray] as JArray ?? new JArray();
                var lst = workbenchArray.Where(obj => obj["bCreatePluginInfo"] != null && (bool)obj["bCreatePluginInfo"]).ToList();

                var result = new JArray(lst);

                if (templatePluginArray != null)
                {
                    // Built-in template entries (isBuiltinPlugIn missing or true) are replaced in
                    // place by a deep copy of the first flagged workbench entry with the same
                    // plugintype. Entries with isBuiltinPlugIn false are left as sent.
                    for (int i = templatePluginArray.Count - 1; i >= 0; i--)
                    {
                        var item = templatePluginArray[i] as JObject;
                        if (item == null)
                            continue;

                        //自动化下发的是网址，不做路径替换
                        if( item["isBuiltinPlugIn"] == null ||(bool)item["isBuiltinPlugIn"])
                        {
                           var jobj = lst.FirstOrDefault(obj => (string)obj["plugintype"] == item["plugintype"]?.ToString());
                           if (jobj != null)
                               templatePluginArray[i] = jobj.DeepClone();
                        }
                    }
                }

                // Trim strips the outer brackets so the pieces join into one comma list, and empty
                // pieces are left out. Example: workbench [{plugintype:a}] and template
                // [{plugintype:a,x:1},{plugintype:b}] give
                // {plugintype:a},{plugintype:a},{plugintype:b}, because template entry a is
                // replaced too.
                var pluginTemplate0 = JsonConvert.SerializeObject(result, Formatting.None).Trim('[', ']');

                if(templatePluginArray!=null)
                { 
                    var pluginTemplate1 = JsonConvert.SerializeObject(templatePluginArray, Formatting.None).Trim('[', ']');
                    //合并成为 [工作台插件，插件，插件]
                    pluginTemplate = string.Join(",", new[] { pluginTemplate0, pluginTemplate1 }.Where(s => !string.IsNullOrEmpty(s)));
                }
                else
                { 
                    pluginTemplate = pluginTemplate0;
                }
            }
            else
            {
                if (templatePluginArray != null)
                {
                    // Only entries whose plugintype equals requestIdString are kept. If none is
                    // found, spInfo's pluginArray is used when present; otherwise pluginTemplate
                    // stays as passed in.
                    var filterList = templatePluginArray.Where(o => (o as JObject)?["plugintype"]?.ToString() == requestIdString).ToList();

                    if (filterList.Count == 0)
                    {
                        if (spInfo != null && spInfo["pluginArray"] != null)
                        { 
                            // A pluginArray that is not an array token is parsed from its text.
                            // Text that is not a JSON array throws here, and nothing in this
                            // method catches it.
                            var spPluginArray = spInfo["pluginArray"] as JArray ?? JArray.Parse(spInfo["pluginArray"].ToString());
                            pluginTemplate = JsonConvert.SerializeObject(spPluginArray, Formatting.None).Trim('[', ']');
                        }
                    }
                    else
                    {
                        //同一个插件提交了多于1个的配置条目时，取第一个
                        pluginTemplate = JsonConvert.SerializeObject(filterList[0], Formatting.None);
                    }

                    // isDisable forces curplugintemplate to false on the chosen object, adding the
                    // field when absent. Only the first object in pluginTemplate survives this
                    // step.
                    if (isDisable)
                    {
                        var jason = JArray.Parse($"[{pluginTemplate}]").FirstOrDefault() as JObject;

                        if (jason != null)
                        {
                            if (jason.ContainsKey("curplugintemplate"))
                            {
                                if ((bool)jason["curplugintemplate"])
                                    jason["curplugintemplate"] = false;
                            }
                            else
                            {
                                jason.Add("curplugintemplate", false);
                            }

                            pluginTemplate = JsonConvert.SerializeObject(jason, Formatting.None);
                        }
                    }
                }
            }

            #region 替换插件中，包含原来默认路径的子项目

            // The template is wrapped in brackets and parsed, so it must be valid JSON list
            // content; a parse error propagates to the caller. If the first element is not an
            // object, or there is none, the text is returned as it stands.
            var result0 = JArray.Parse($"[{pluginTemplate}]");

            JObject pluginTemplateObject = result0.FirstOrDefault() as JObject;
            if (pluginTemplateObject == null)
            {
                newPath = path;
                return pluginTemplate;
            }

            //升级功能字段，2020.2.28添加
            if (spInfo != null)
            {
                // Each button field is copied from spInfo only when its lower-cased text is not
                // true, sbs_, 1 or empty. So false or 0 is copied, while a missing field (null
                // turned into "") leaves the template's own value.
                var stringtext = spInfo[PluginDefine.UPDEAT_BUTTON]?.ConvertToString();
                var stringresult = stringtext == null? "": stringtext.ToLower();
                if (!new List<string> { "true", "sbs_", "1", "" }.Contains(stringresult))
                {
                    pluginTemplateObject[PluginDefine.UPDEAT_BUTTON] = spInfo[PluginDefine.UPDEAT_BUTTON];
                }
                var stringtext2 = spInfo[PluginDefine.APP_PLAZA_BUTTON]?.ConvertToString();
                var stringresult2 = stringtext2 == null ? "": stringtext2.ToLower();
                if (!new List<string> { "true", "sbs_", "1", "" }.Contains(stringresult2))
                {
                    pluginTemplateObject[PluginDefine.APP_PLAZA_BUTTON] = spInfo[PluginDefine.APP_PLAZA_BUTTON];
                }
                var stringtext3 = spInfo[PluginDefine.PLUGIN_MANAGER_BUTTON]?.ConvertToString();
                var stringresult3 = stringtext3 == null ? "" : stringtext3.ToLower();
                if (!new List<string> { "true", "sbs_", "1", "" }.Contains(stringresult3))
                {
                    pluginTemplateObject[PluginDefine.PLUGIN_MANAGER_BUTTON] = spInfo[PluginDefine.PLUGIN_MANAGER_BUTTON];
                }
            }
            //适配账号登录页面，插件模板数据字段重新定向
            if (path.Contains("accountlogin"))
            {
                // The login page reads pluginDesc and pluginIcon at the top level. JObject.Add
                // throws if either name already exists; that is caught and logged, and anything
                // added before the throw is kept.
                try
                {
                    if (pluginTemplateObject["pluginInfo"] is JObject)
                    {
                        JObject res = pluginTemplateObject["pluginInfo"] as JObject;
                        if (res.ContainsKey("accountLoginDesc") && res.ContainsKey("accountLoginIcon"))
                        {
                            pluginTemplateObject.Add("pluginDesc", res["accountLoginDesc"].ToString());
                            pluginTemplateObject.Add("pluginIcon", res["accountLoginIcon"].ToString());
                        }
                        else
                        {
                            pluginTemplateObject.Add("pluginDesc", "");
                            pluginTemplateObject.Add("pluginIcon", "");
                        }
                    }
                }
                catch (Exception ex)
                {
                    BrowserCWrapper.Instance().Log(TAG, $"Exception:{ex.Message}");
                }
            }

            JToken targetNode;
            // TryGetValue finds plugintype in any letter case, but GetValue, Remove and Add use
            // the exact name. When the value is an object or array, the property is removed and
            // added again, which moves it to the end of the object.
            if (pluginTemplateObject.TryGetValue("plugintype",StringComparison.CurrentCultureIgnoreCase, out targetNode))
            {
                if (targetNode.GetType() != typeof(JValue))
                {
                    var targetValue = pluginTemplateObject.GetValue("plugintype");
                    pluginTemplateObject.Remove("plugintype");
                    pluginTemplateObject.Add("plugintype", targetValue);
                }
            }
           

            newPath = path;
            return pluginTemplateObject.ConvertToString();
            #endregion
        }
        /// <summary>
        /// Takes the second-to-last '/' segment of the launch address as the ID. For
        /// "h/sbs_crm/crm.html#notice?seqId=0&amp;message=7" that is "sbs_crm". A segment without
        /// the core's prefix becomes "sbs_extension_ALL-SYSTEM". An address with no '/' at all
        /// becomes "sbs_extension_external", as does a null path (a core without plugin pages).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateId(string path, CoreType coreType)
        {
            string requestIdString;
            var split = (path ?? string.Empty).Split('/');

            // Example: the help address …/Scripts/Source/Help/index.html has Help as its
            // second-to-last segment, which lacks sbs_, so it becomes sbs_extension_ALL-SYSTEM.
            // Both fallback ids keep sbs_extension_ even when coreType selects sbg_ or chrome_.
            var prefix = GetPrefix(coreType);
            if (split.Length >= 2)
            {
                requestIdString = split[split.Length - 2];

                if (!requestIdString.StartsWith(prefix))
                {
                    requestIdString = "sbs_extension_ALL-SYSTEM";
                }
            }
            else
            {
                requestIdString = "sbs_extension_external";
            }
            return requestIdString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Sha256(object bytes, int length)
        {
            // Hashes the first length bytes with MD5 and returns 32 lowercase hex characters, two
            // per byte. bytes must be a byte[] holding at least length bytes.
            using (var md5Csp = new MD5CryptoServiceProvider())
            {
                var result = md5Csp.ComputeHash(bytes as byte[], 0, length);
                bytes = null;
                return String.Concat(result.Select(ln => ln.ToString("x2")));
            }
        }
    }
}
