// Stand-in for the web socket of the vendor's WebDAV server, which tells its clients what changed there (the
// engine's WebSocketMessage: EventType created|updated|deleted|moved, ItemPath and TargetPath as server paths).
// apache2 (stubs/WebDav/httpd.conf) serves the files and passes ws://<server>/.notify on to this program, which
// watches the folder apache serves (Linux inotify, which pairs the two halves of a rename: Mono's FileSystemWatcher
// raises a move as a creation and a deletion, in either order), leaving out apache's own temp files and property databases.
// Run: DavNotify.exe DAV_ROOT/data PORT
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace DavNotify
{
    public class DavNotify : IDisposable
    {
        private readonly string root;
        private readonly WebSocketServer server;
        private readonly int inotify = inotify_init();
        private readonly Dictionary<int, string> watches = new Dictionary<int, string>();

        private const uint CloseWrite = 0x8, MovedFrom = 0x40, MovedTo = 0x80, Create = 0x100, Delete = 0x200, IsDir = 0x40000000;

        [DllImport("libc")] private static extern int inotify_init();
        [DllImport("libc")] private static extern int inotify_add_watch(int fd, string path, uint mask);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int close(int fd);

        public DavNotify(string root, int port)
        {
            this.root = Path.GetFullPath(root).TrimEnd('/');
            server = new WebSocketServer(IPAddress.Loopback, port);
            server.Log.Level = LogLevel.Fatal;
            server.AddWebSocketService<Listener>("/");
            server.Start();
            Watch(this.root);
            new Thread(Read) { IsBackground = true }.Start();
        }

        private void Watch(string folder)
        {
            lock (watches) watches[inotify_add_watch(inotify, folder, CloseWrite | MovedFrom | MovedTo | Create | Delete)] = folder;
            foreach (var sub in Directory.GetDirectories(folder))
                Watch(sub);
        }

        /// <summary>The watch's events in the order they came; a rename is a MovedFrom followed by the MovedTo with its cookie.</summary>
        private void Read()
        {
            var buffer = new byte[65536];
            string from = null;
            uint cookie = 0;
            for (;;)
            {
                var n = (int)read(inotify, buffer, (IntPtr)buffer.Length);
                if (n < 0 && Marshal.GetLastWin32Error() == 4) // EINTR
                    continue;
                if (n <= 0)
                    return;
                for (var i = 0; i < n; i += 16 + BitConverter.ToInt32(buffer, i + 12))
                {
                    uint mask = BitConverter.ToUInt32(buffer, i + 4), c = BitConverter.ToUInt32(buffer, i + 8);
                    string folder;
                    lock (watches)
                        if (!watches.TryGetValue(BitConverter.ToInt32(buffer, i), out folder)) continue;
                    var path = Path.Combine(folder, Encoding.UTF8.GetString(buffer, i + 16, BitConverter.ToInt32(buffer, i + 12)).TrimEnd('\0'));
                    // A rename's first half with no second one moved the item out of the folder.
                    if (from != null && !((mask & MovedTo) != 0 && c == cookie))
                        Send("deleted", from);
                    if ((mask & MovedTo) != 0 && from != null && c == cookie)
                    {
                        // A PUT writes a temp file and renames it over the item.
                        if (Apache(from)) Send("updated", path); else Send("moved", from, path);
                        lock (watches)
                            foreach (var w in watches.Where(w => w.Value == from || w.Value.StartsWith(from + "/")).ToList())
                                watches[w.Key] = path + w.Value.Substring(from.Length);
                    }
                    else if ((mask & (Create | MovedTo)) != 0)
                    {
                        if ((mask & IsDir) != 0) Watch(path);
                        Send("created", path);
                    }
                    else if ((mask & Delete) != 0)
                        Send("deleted", path);
                    else if ((mask & CloseWrite) != 0 && File.Exists(path))
                        Send("updated", path);
                    from = (mask & MovedFrom) != 0 ? path : null;
                    cookie = c;
                }
            }
        }

        public static void Main(string[] args)
        {
            using (new DavNotify(args[0], int.Parse(args[1])))
            {
                Console.WriteLine("listening on 127.0.0.1:" + args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>apache's temp files (.davfs.tmp*) and property databases (.DAV/).</summary>
        private static bool Apache(string path) => Path.GetFileName(path).StartsWith(".davfs") || path.Contains("/.DAV");

        private string ServerPath(string path) =>
            string.Concat(path.Substring(root.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(n => "/" + Uri.EscapeDataString(n)));

        private void Send(string eventType, string path, string target = null)
        {
            if (Apache(path) || target != null && Apache(target))
                return;
            var message = new JObject { ["EventType"] = eventType, ["ItemPath"] = ServerPath(path), ["TargetPath"] = target == null ? null : ServerPath(target) };
            server.WebSocketServices["/"].Sessions.Broadcast(message.ToString(Formatting.None));
        }

        /// <summary>A client: it only listens.</summary>
        private class Listener : WebSocketBehavior
        {
        }

        public void Dispose()
        {
            close(inotify);
            server.Stop();
        }
    }
}
