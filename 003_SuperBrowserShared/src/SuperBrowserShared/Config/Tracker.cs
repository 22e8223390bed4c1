using System;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Config log: writes to BaseConfig.Log.
    /// </summary>
    public static class Tracker
    {
        /// <summary>
        /// Message and exception are joined into one line. A null message prints as nothing.
        /// </summary>
        public static void D(string tag, object message, Exception e = null)
        {
            BaseConfig.Log.Write(tag + ": " + message + (e == null ? "" : " " + e));
        }

        public static void E(string tag, Exception e)
        {
            BaseConfig.Log.Write(tag + ": " + e);
        }
    }
}
