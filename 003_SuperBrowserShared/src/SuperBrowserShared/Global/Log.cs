using System;
using System.Text;

namespace SuperBrowserShared.Global
{
    /// <summary>
    /// Tagged log lines of the web-driver channels (BaseConfig.Log); the tag is the calling class.
    /// </summary>
    static class Log
    {
        public static object GetTAG() => new System.Diagnostics.StackFrame(1).GetMethod().DeclaringType.Name;

        public static void e(object tag, string msg) => BaseConfig.Log.Write(tag + ": " + msg);

        public static int IndexOf(this StringBuilder sb, char c)
        {
            for (int i = 0; i < sb.Length; i++)
                if (sb[i] == c) return i;
            return -1;
        }

        public static int ToInt(this string value) => int.Parse(value);
    }
}
