using System.ComponentModel;

namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// 运行环境打开结果
    /// </summary>
    public static class ResultState
    {
        /// <summary>
        /// 重启环境
        /// </summary>
        [Description("重启环境")]
        public const int RESTART = -4;
        /// <summary>
        /// 上个任务出错
        /// </summary>
        [Description("上个任务出错")]
        public const int LAST_TASK_ERR = -3;
        /// <summary>
        /// 未知异常
        /// </summary>
        [Description("未知异常")]
        public const int UNKNOWN_ERR = -2;
        /// <summary>
        /// 无网络连接
        /// </summary>
        [Description("无网络连接")]
        public const int NOT_NETWORK = -1;
        /// <summary>
        /// 成功
        /// </summary>
        [Description("成功")]
        public const int NORMAL = 0;
        /// <summary>
        /// 初始化数据
        /// </summary>
        [Description("初始化数据失败")]
        public const int INIT_DATA_FAILED = 1;
        /// <summary>
        /// 测试本机IP
        /// </summary>
        [Description("检测到当前IP无法正常使用，请联系客服")]
        public const int PING_IP_FAILED = 2;
        /// <summary>
        /// 检测VPN是否打开
        /// </summary>
        [Description("检测到本地开启VPN，无法正常开启环境")]
        public const int VPN_IS_OPEN = 3;
        /// <summary>
        /// 初始化时区
        /// </summary>
        [Description("初始化时区失败")]
        public const int INIT_TIMEZONE_FAILED = 4;
        /// <summary>
        /// 初始化代理
        /// </summary>
        [Description("初始化代理失败")]
        public const int INIT_PROXY_FAILED = 5;
        /// <summary>
        /// 初始化黑白名单
        /// </summary>
        [Description("初始化黑白名单")]
        public const int INIT_BLACK_WHITE_LIST = 6;
        /// <summary>
        /// 启动内核
        /// </summary>
        [Description("启动内核失败")]
        public const int START_CORE_FAILED = 7;
        /// <summary>
        /// 初始化浏览器目录
        /// </summary>
        [Description("初始化浏览器个人目录")]
        public const int INIT_USER_FOLDER_FAILED = 8;
        /// <summary>
        /// 初始化Cookies
        /// </summary>
        [Description("初始化Cookies失败")]
        public const int INIT_COOKIES_FAILED = 9;
        /// <summary>
        /// 初始化收藏夹
        /// </summary>
        [Description("初始化收藏夹失败")]
        public const int INIT_FAVORITE_FAILED = 10;
        /// <summary>
        /// 初始化浏览器设置文件
        /// </summary>
        [Description("初始化浏览器设置文件")]
        public const int INIT_BROWSER_PREFERENCES_FAILED = 11;
        /// <summary>
        /// 初始化本地IP信息
        /// </summary>
        [Description("初始化本地IP信息失败")]
        public const int INIT_LOCAL_IP_INFO_FAILED = 12;
        /// <summary>
        /// 初始化运行信息配置
        /// </summary>
        [Description("初始化运行信息配置")]
        public const int INIT_RUN_CONFIG_FAILED = 13;
        /// <summary>
        /// 初始化画布指纹信息
        /// </summary>
        [Description("初始化画布指纹信息")]
        public const int INIT_CANVAS_FINGERPRINT_INFO = 14;
        /// <summary>
        /// 初始化打开权限设置
        /// </summary>
        [Description("获取环境权限设置")]
        public const int INIT_COMPANY_CONFIG = 15;
        /// <summary>
        /// 环境启动前校验（是否允许打开）
        /// </summary>
        [Description("获取环境是否允许打开")]
        public const int GET_STORE_OPEN_CONFIG = 16;
    }
    /// <summary>
    /// 运行环境关闭结果
    /// </summary>
    public static class CloseState
    {
        /// <summary>
        /// 非正常退出
        /// </summary>
        public const int UNKNOWN = -1;
        /// <summary>
        /// 正常退出
        /// </summary>
        public const int NORMAL = 0;
        /// <summary>
        /// vpn退出
        /// </summary>
        public const int OPEN_VPN = 1;
        /// <summary>
        /// 切换用户退出
        /// </summary>
        public const int SWITCH_USER = 2;
        /// <summary>
        /// 启动内核失败退出
        /// </summary>
        public const int START_CORE_FAILED = 3;
        /// <summary>
        /// 监测账号退出
        /// </summary>
        public const int AUTH_FAILD = 4;
        /// <summary>
        /// 退出APP
        /// </summary>
        public const int EXIT_APP = 5;
        /// <summary>
        /// 清除缓存重启
        /// </summary>
        public const int CLEAR_CACHE = 6;
        /// <summary>
        /// 插件置入失败退出
        /// </summary>
        public const int PLUGIN_CHECK_FAILURE = 7;
        /// <summary>
        /// 下载路径切换
        /// </summary>
        public const int SWITCH_DOWNLOAD_PATH = 8;
        /// <summary>
        /// 重启内核
        /// </summary>
        public const int RESTART = 9;
        /// <summary>
        /// 更换内核
        /// </summary>
        public const int CHANGE_CORE = 10;
        /// <summary>
        /// cookie上传菜单关闭标签
        /// </summary>
        public const int UPLOAD_COOKIE_MENU = 11;
        /// <summary>
        /// cookie上传插件关闭标签
        /// </summary>
        public const int UPLOAD_COOKIE_PLUGIN = 12;
        /// <summary>
        /// 推送提示
        /// </summary>
        public const int PUSH_EVENT = 13;
        /// <summary>
        /// 座位数不足
        /// </summary>
        public const int NO_SEAT = 14;
    }
}
