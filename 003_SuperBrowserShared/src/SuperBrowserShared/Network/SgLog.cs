namespace SuperBrowserShared.Network
{
    public static class SgLog
    {
        /// <summary>
        /// Debug text goes to the same BaseConfig.Log as every other line.
        /// </summary>
        public static void Debug(string msg)
        {
            BaseConfig.Log.Write(msg);
        }
    }
}
