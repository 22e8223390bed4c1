using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model.NetChannel;

namespace SuperBrowserShared
{
    /// <summary>
    /// The group lines' helpers (GroupChannel).
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// The port a local proxy program named name serves on (0: none running).
        /// </summary>
        public static int GetProcessPortByName(string name)
        {
            return LocalProxy.PortOf(name);
        }

        /// <summary>
        /// Waits up to 10 s for 127.0.0.1:port to take connections: the port, or -1.
        /// </summary>
        public static int WaitForPort(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return port;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return -1;
        }

        public static T JsonToObj<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Whether the server's answer is a command (JSON), not an error page.
        /// </summary>
        public static bool CommandIsLegal(string text)
        {
            try
            {
                JToken.Parse(text);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public static string GetMyDocuments()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public static string GetAppPath(params string[] parts)
        {
            return Path.Combine(parts);
        }

        public static void WriteFileSave(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }
}
