using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Util;

namespace SuperBrowserShared.Model {
    /// <summary>
    /// Static entry points that record statistics. Every public Record method returns at once
    /// without queuing, storing or uploading anything, so callers may invoke them from any thread.
    /// </summary>
    public class ConductStatisticalModel {
        private static readonly String TAG;
        /// <summary>
        /// Created signaled, so a WaitOne on this event returns at once; nothing shown here resets
        /// it.
        /// </summary>
        private static readonly ManualResetEvent sSaveResetEvent = new ManualResetEvent (true);
        /// <summary>
        /// Created signaled, like the save event; no method shown here waits on it or resets it.
        /// </summary>
        private static readonly ManualResetEvent sLoadResetEvent = new ManualResetEvent (true);
        /// <summary>
        /// Nothing shown here enqueues to or dequeues from this queue, so it stays empty.
        /// </summary>
        private static readonly ConcurrentQueue<DBItem> sQueue = new ConcurrentQueue<DBItem> ();
        private static String sLastUserId = null;
        private static String GroupBrowserHistoryKey;
        private static String GroupSecurityLog;

        #region -- [浏览器检测指纹储存接口] --

        /**
         * 浏览器出错记录
         * @param type - 类型
         * @param tag - 标记
         * @param action - 行为
         * @param msg - 信息
         * @param browserId - 浏览器标识符
         */
        public static void RecordErrors (String type, String tag, String action, String msg, String browserId) {
        }

        /**
         * ES统计
         * @param groupKey - 查询键
         * @param data - 数据
         */
        public static void RecordES (String groupKey, JObject data) {
        }

        /**
         * 浏览器访问历史
         * @param url - 访问地址
         * @param store_id - 店铺id
         * @param ip - ip
         */
        public static void RecordBrowserHistory (String url, String store_id, String ip) {
        }

        /**
         * 保存app安全日志
         * @param log - 安全日志
         */
        public static void RecordSecurityLog (JObject log) {
        }

        /**
         * 应用程序记录
         * @param {JSONArray} info - 应用信息
         */
        public static void RecordAppInfo (JArray info) {
        }
        
        /**
         * 记录canvas指纹
         * @param data
         */
        public static void RecordGroupCanvasFinger(IBrowserDataProvider dataProvider, JObject data){
        }
        
        /// <summary>
        /// Does nothing, like the canvas variant, whatever the provider or data.
        /// </summary>
        public static void RecordGroupWebglFinger(IBrowserDataProvider dataProvider, JObject data){
        }
        
        private static void RecordGroupFinger(Object dataProvider, Object data, Object key){
        }

        /// <summary>
        /// 获取操作系统版本信息
        /// </summary>
        private static String GetClientOS()
        {
            // Always returns null, so callers must not expect an OS string.
            return null;
        }

        /// <summary>
        /// 记录渠道日志
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ip"></param>
        public static void RecordGroupChannelLog(String data, String ip){
        }
        #endregion

        /**
         * 记录下url事件
         * @param host_alis - 对应的服务器，如果没有用主域名
         * @param url - 原始资源路径
         */
        public static void RecordPluginUrlEvent (Uri url, String host_alis, String store_id) {
        }

        /**
         * 记录下系统启动信息
         * @param data
         */
        public static void RecordSysInfoEvent (JObject data) {
        }

        /// <summary>
        /// Does nothing for any key or data, including null.
        /// </summary>
        public static void RecordCountEvent (String key, JObject data) {
        }

        /**
         * 初始化
         */
        private static void Init () {
        }

        /**
         * 启动公司存储线程
         */
        private static void StartHandSaveFile () {
        }

        /**
         * 启动公司下载文件服务
         */
        private static void StartHandLoadFile () {
        }
        #region --[db save or read or create]--

        /**
         * 创建分析数据数据库
         * @return
         */
        private static String CreateDBConnStr () {
            // Always returns null; no connection string or database file is created.
            return null;
        }

        /**
         * 判断数据库是否存在
         * @return
         */
        private static bool CheckDB (SQLiteConnection conn = null) {
            // Returns true for any argument, including the default null connection.
            try {
                return true;
            } catch (Exception ex) {
                Log.e (TAG,
                    $"951:CheckDB {ex.Message}", ex);
            }
            return false;
        }

        /**
         * 判断是否有数据库表存在
         * @return
         */
        private static bool HasAnalysisTable (Object conn) {
            // Reports the table as present for any argument, so no create step follows.
            return true;
        }
        #endregion
        #region --[SQLITE]--

        /**
         * 删除发送了的数据
         * @param ids - id集合,倒序
         */
        private static void DeleteDBData (List<int> ids) {
        }

        /**
         * 保存待发送数据
         * @param dataList - 数据集合
         * @return
         */
        private static List<DBItem> SaveDBData (List<DBItem> dataList) {
            try {
                // Always hands back null rather than a list of the saved items, so callers must
                // check for null before iterating.
                return null;
            } catch (Exception ex) {
                Log.w (TAG, ex.ToString ());
            }
            return null;
        }

        /**
         * 读取待发送数据
         * @param maxCount - 同时读取数据的最大值
         * @return
         */
        private static List<DBItem> ReadDBData (int maxCount = 1) {
            // Returns null whatever maxCount is, so there is never anything to upload.
            return null;
        }

        /**
         * 读取数据item数据
         * @param dr - DataRead
         * @param key - 键
         * @param defvalue - 默认值
         * @return
         */
        private static String ReadDbItem (Object dr, Object key, String defvalue = null) {
            // Returns null for any reader and key.
            return null;
        }

        #endregion

        #region --[upload data]--

        /**
         * 批量传输统计数据到服务器
         * @param datas
         * @return
         */
        private static List<int> UploadData (List<DBItem> datas) {
            // Returns null, so no ids come back for DeleteDBData to remove.
            return null;
        }
        #endregion

        private static String AESDecryptString (Object data) {
            // Returns null for any input, null included.
            return null;
        }

        private static String AESEncryptString (Object data) {
            // Returns null for any input, so nothing encrypted is produced.
            return null;
        }
    }
}
