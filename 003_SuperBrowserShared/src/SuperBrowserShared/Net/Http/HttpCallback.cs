namespace SuperBrowserShared.Net.Http
{
    /// <summary>
    /// An HTTP call's result: errCode 0 and the reply, or an error code and message.
    /// </summary>
    public delegate void HttpCallback(int errCode, string errMsg, object result, object handle);
}
