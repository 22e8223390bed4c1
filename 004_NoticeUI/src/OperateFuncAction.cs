using System.Diagnostics;

namespace NoticeUI
{
    /// <summary>
    /// 點擊統計。程式碼裡沒有統計的上報地址，這裡只把每次點擊（頁面, 動作）寫進追蹤日誌
    /// </summary>
    public class OperateFuncAction
    {
        public static OperateFuncAction Instance { get; } = new OperateFuncAction();

        /// <summary>
        /// Only writes to Trace, with page and action as raw numbers.
        /// </summary>
        public void TrackClick(int page, int action)
        {
            Trace.WriteLine($"TrackClick {page} {action}");
        }
    }
}
