namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 开启loading接口 (NativeIMP.CreateOpenLoadingWindow): drives the LoadingUI popup with the three
    /// kinds of its DataInfo message.
    /// </summary>
    public interface IOpenLoading
    {
        /// <summary>顯示訊息並開啟</summary>
        void ShowMessage(string title, string message);

        /// <summary>顯示進度並開啟 (0 ~ 100)</summary>
        void ShowProcess(string title, int process);

        /// <summary>關閉</summary>
        void Close();
    }
}
