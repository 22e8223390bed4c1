/*
 * Writes a timing log: Start stores the tick count, and Log appends the wall-clock time, the
 * milliseconds since Start and the given text to LogPath under a shared lock.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FenviDex.Pipe;

namespace FenviDex
{
    public class SaveRunTime
    {
        public static object obj = new object();
        /// <summary>
        /// Stays 0 until Start runs, so earlier lines show the raw tick count.
        /// </summary>
        private static int starTime = 0;
        public static string LogPath = "updater.log";

        public static void Start()
        {
            starTime = Environment.TickCount;
        }

        //追加一行到日志文件，写不了时不影响升级
        public static void Log(string name)
        {
            lock (obj)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LogPath)));
                    // Example: Start at tick 1000 and Log at tick 1250 write "+250ms".
                    File.AppendAllText(LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} +{Environment.TickCount - starTime}ms {name}{Environment.NewLine}");
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
