/*
 * Holds static references to helper interfaces supplied from outside, so shared modules can reach
 * them from anywhere. Init stores seven of them in one call. SetNoticeHelper and SetMelroNex set
 * the other two, and CreateOpenLoadingWindow replaces the loading helper afterwards. Each public
 * property only reads its backing field, and its private setter has an empty body, so the fields
 * change only through these static methods. Until Init or the matching setter has run, the
 * properties return null.
 */
namespace SuperBrowserShared.Native
{
    public class NativeIMP
    {
        private static IAutoUpdaterHelper _updaterHelper;
        public static IAutoUpdaterHelper UpdaterHelper
        {
            get { return _updaterHelper; }
            // Empty setter: assigning UpdaterHelper stores nothing, so _updaterHelper changes only
            // through Init.
            private set {}
        }

        private static ICookiesHelpers _cookiesHelpers;
        public static ICookiesHelpers CookiesHelpers
        {
            get { return _cookiesHelpers; }
            private set {}
        }

        private static IStatisticsAnalysisHelper _sensorsAnalysisHelpers;
        public static IStatisticsAnalysisHelper SensorsAnalysisHelper
        {
            get { return _sensorsAnalysisHelpers; }
            private set {}
        }

        /// <summary>
        /// Set by Init and overwritten by each CreateOpenLoadingWindow call, so OpenLoading returns
        /// whichever of them ran last.
        /// </summary>
        private static IOpenLoading _openLoading;

        public static IOpenLoading OpenLoading
        {
            get { return _openLoading;}
            private set{}
        }

        /// <summary>
        /// Init does not touch this field; only SetNoticeHelper assigns it.
        /// </summary>
        private static INoticeHelper _noticeHelper;
        public static INoticeHelper NoticeHelper
        {
            get { return _noticeHelper; }
            private set {}
        }

        private static ITools _tools;
        public static ITools Tools
        {
            get { return _tools; }
            private set {}
        }

        private static iMelronexHelper _melronexHelper;

        public static iMelronexHelper MelroNex
        {
            get { return _melronexHelper; }
            private set {}
        }

        private static IBrowserNotify _browserNotify;

        public static IBrowserNotify BrowserNotify
        {
            get { return _browserNotify; }
            private set {}
        }

        /// <summary>
        /// Given to Init as namePipe and read through NamePipe.
        /// </summary>
        private static INamePipe _namepipe;

        public static INamePipe NamePipe
        {
            get { return _namepipe; }
            private set {}
        }

        /// <summary>
        /// 初始化
        /// 在核内主入口(Entrance)中调用。
        /// </summary>
        /// <param name="updaterHelper">更新器助手接口</param>
        /// <param name="cookiesHelpers">cookies助手接口</param>
        /// <param name="sensorsAnalysisHelper">数据统计分析助手接口</param>
        /// <param name="openLoading">开启loading接口</param>
        public static void Init(IAutoUpdaterHelper updaterHelper, ICookiesHelpers cookiesHelpers, IStatisticsAnalysisHelper sensorsAnalysisHelper, IOpenLoading openLoading, ITools tools, IBrowserNotify browserNotify, INamePipe namePipe)
        {
            // Each argument is stored as passed, null included. A second Init replaces all seven
            // fields, but leaves the notice and MelroNex helpers as they are.
            _updaterHelper = updaterHelper;
            _cookiesHelpers = cookiesHelpers;
            _sensorsAnalysisHelpers = sensorsAnalysisHelper;
            _openLoading = openLoading;
            _tools = tools;
            _browserNotify = browserNotify;
            _namepipe = namePipe;
        }

        /// <summary>
        /// 设置通知助手
        /// 在模块HelperModule中进行调用
        /// 在核外SBJBase.Common中调用
        /// </summary>
        /// <param name="noticeHelper"></param>
        public static void SetNoticeHelper(INoticeHelper noticeHelper)
        {
            // A later call replaces the earlier helper; there is no check for null.
            _noticeHelper = noticeHelper;
        }

        /// <summary>
        /// 创建OpenLoading
        /// </summary>
        /// <param name="browserid">核id</param>
        /// <param name="duplicate"></param>
        /// <param name="timeout"></param>
        public static IOpenLoading CreateOpenLoadingWindow(string browserid = "", int duplicate = 0, int timeout = 5)// 默认为空避免这参数
        {
            // The LoadingUI popup for this core; it also becomes OpenLoading.
            return _openLoading = new WinSuperBrowserShared.OpenLoading(browserid, duplicate, timeout);
        }

        /// <summary>
        /// 公共云盘助手
        /// </summary>
        /// <param name="melronexHelper"></param>
        public static void SetMelroNex(iMelronexHelper melronexHelper)
        {
            // MelroNex is null until this is called; a later call replaces the earlier helper.
            _melronexHelper = melronexHelper;
        }
    }
}
