using System.Windows.Forms;
using FenviDex.Pipe;

namespace FenviDex
{
    public class SaveRunTime
    {
        /// <summary>
        /// A single instance per AppDomain, shared by every caller that locks on it.
        /// </summary>
        public static object obj = new object();
        private static int starTime = 0;
        /// <summary>
        /// Relative path, so it resolves against the current working directory.
        /// </summary>
        public static string LogPath = "updater.log";

        public static void Start()
        {
        }

        public static void Log(string name)
        {

        }
    }
}
