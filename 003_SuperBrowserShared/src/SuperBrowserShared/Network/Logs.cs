using System;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Request log: writes to BaseConfig.Log.
    /// </summary>
    public static class Logs
    {
        /// <summary>
        /// Every level writes to the same log; a tag is prefixed as "tag: msg".
        /// </summary>
        public static void v(string tag, string msg)
        {
            BaseConfig.Log.Write(tag + ": " + msg);
        }

        public static void v(string msg)
        {
            BaseConfig.Log.Write(msg);
        }

        public static void d(string msg)
        {
            BaseConfig.Log.Write(msg);
        }

        public static void e(string msg)
        {
            BaseConfig.Log.Write(msg);
        }

        /// <summary>
        /// Exceptions go through WriteException rather than as a text line.
        /// </summary>
        public static void e(Exception e)
        {
            BaseConfig.Log.WriteException(e);
        }
    }
}
