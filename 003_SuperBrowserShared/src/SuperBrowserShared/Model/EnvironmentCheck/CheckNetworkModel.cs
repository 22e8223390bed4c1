/*
 * Holds the state for a network check under the ICheck contract. Each instance keeps its own tag,
 * last check time, timestamp, status and worker thread. A further set of static fields is shared
 * by all instances: a lock object, a slot for one cached instance, a list of SIP network records,
 * a string-keyed map of API network records and one manager record. Only the static constructor
 * assigns any of these fields. It runs once, before the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model.EnvironmentCheck;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public class CheckNetworkModel : ICheck
    {
        #region 类变量

        private readonly string TAG;

        /// <summary>
        /// 未连接超过一分钟再重新测速
        /// </summary>
        private DateTime lastCheckTime;

        private long timeStamp;

        private CheckStatus checkStatus;

        /// <summary>
        /// This is the single static slot that the static Instance() accessor belongs with. The
        /// static constructor sets it to null explicitly.
        /// </summary>
        private static CheckNetworkModel instance;

        private Thread thread;

        /// <summary>
        /// This object is created once in the static constructor. Every instance and every thread
        /// therefore sees the same reference.
        /// </summary>
        private static object loc;

        /// <summary>
        /// The list is static, so the static SipSpeed(object, int) overload can reach it without an
        /// instance.
        /// </summary>
        private static List<SipNetWorkInfo> sipNetWorkInfos;

        /// <summary>
        /// Each key maps to one ApiNetWorkInfo, since a Dictionary holds at most one value per key.
        /// </summary>
        private static Dictionary<string, ApiNetWorkInfo> apiNetWorkInfoMap;

        private static ManagerWorkInfo managerWorkInfo;

        #endregion

        #region 类方法

        /// <summary>
        /// NoInlining is on every method and both constructors here. It stops the JIT from inlining
        /// them, so each keeps its own stack frame.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CheckNetworkModel Instance()
        {
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public JObject GetCheckResult()
        {
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CheckStatus GetCheckStatus()
        {
            return default(CheckStatus);
        }
        /// <summary>
        /// webview都显示完了才开始检测网络
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Start()
        {
        }
        /// <summary>
        /// 测试和Manager的速度
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ManagerSpeed()
        {
        }
        /// <summary>
        /// 测试和SIP的速度, 根据结果刷新到当前数据中心最优的SipServer
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SipSpeed()
        {
        }
        /// <summary>
        /// 多个线程测试各个数据中心API的速度
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApiSpeed()
        {
        }
        /// <summary>
        /// 测试ApiServer的速度, 并返回时延结果 -- 用一个29KB的zip来估算(北京N系列设备测试结果20KB时延达到200ms)
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApiSpeed(ApiNetWorkInfo apiNetWorkInfo, int dataLen = 0)
        {
        }
        /// <summary>
        /// 每个线程只测试自己当前数据中心的SipServer相关的,如果超时,重试一次,如果超时,删除数据中心
        /// </summary>
        /// <param name="netWorkInfo">Net work info.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SipSpeed(object netWorkInfo, int dataLen = 0)
        {
        }
        /// <summary>
        /// 构造一定大小的字符串
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="size">Size.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string BuildString(int size)
        {
            return default(string);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Stop()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public long GetTimeStamp()
        {
            return default(long);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StartOptimize(JObject data)
        {
        }

        /// <summary>
        /// The constructor is public, so callers can create instances besides the one held in the
        /// static slot.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CheckNetworkModel()
        {
        }

        /// <summary>
        /// The runtime runs this once per application domain, before any static member is used or
        /// any instance is created. Two threads touching the class at the same time still see it
        /// complete only once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static CheckNetworkModel()
        {
            loc = new object();
            instance = null;

            // The containers start empty rather than null, so code that reads them needs no null
            // check before iterating.
            sipNetWorkInfos = new List<SipNetWorkInfo>();
            apiNetWorkInfoMap = new Dictionary<string, ApiNetWorkInfo>();
            managerWorkInfo = new ManagerWorkInfo();
        }

        #endregion
    }
}
