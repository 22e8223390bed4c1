namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Debug trace of the download tasks' saved JSON.
    /// </summary>
    public static class DebugTrace
    {
        public static void Write(object msg)
        {
            System.Diagnostics.Trace.WriteLine(msg);
        }
    }
}
