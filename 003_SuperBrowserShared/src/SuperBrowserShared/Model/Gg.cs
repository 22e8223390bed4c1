namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Debug trace of the download tasks' saved JSON.
    /// </summary>
    public static class Gg
    {
        public static void Lg(object msg)
        {
            System.Diagnostics.Trace.WriteLine(msg);
        }
    }
}
