using System.Collections.Generic;
using System.Diagnostics;

namespace NoticeUI
{
    /// <summary>
    /// 點擊統計。程式碼裡沒有統計的上報地址，這裡只記下每次點擊（頁面, 動作）
    /// </summary>
    public class OperateFuncAction
    {
        public static OperateFuncAction Instance { get; } = new OperateFuncAction();

        public List<KeyValuePair<int, int>> Clicks { get; } = new List<KeyValuePair<int, int>>();

        public void TrackClick(int page, int action)
        {
            lock (Clicks)
                Clicks.Add(new KeyValuePair<int, int>(page, action));
            Trace.WriteLine($"TrackClick {page} {action}");
        }
    }
}
