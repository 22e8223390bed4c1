// Stand-in for the web socket of the vendor's WebDAV server, which tells its clients what changed there (the
// engine's WebSocketMessage: EventType created|updated|deleted|moved, ItemPath and TargetPath as server paths).
// apache2 (stubs/WebDav/httpd.conf) serves the files and passes ws://<server>/.notify on to this program, which
// watches the folder apache serves, leaving out apache's own temp files and property databases.
// Run: DavNotify.exe DAV_ROOT/data PORT
using System;
using System.IO;
using System.Linq;
using System.Net;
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
        private readonly FileSystemWatcher watcher;

        public DavNotify(string root, int port)
        {
            this.root = Path.GetFullPath(root).TrimEnd('/');
            server = new WebSocketServer(IPAddress.Loopback, port);
            server.Log.Level = LogLevel.Fatal;
            server.AddWebSocketService<Listener>("/");
            server.Start();
            watcher = new FileSystemWatcher(this.root) { IncludeSubdirectories = true, NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite };
            watcher.Created += (s, e) => Send("created", e.FullPath);
            watcher.Changed += (s, e) => { if (File.Exists(e.FullPath)) Send("updated", e.FullPath); };
            watcher.Deleted += (s, e) => Send("deleted", e.FullPath);
            // A PUT writes a temp file and renames it over the item.
            watcher.Renamed += (s, e) => { if (Apache(e.OldFullPath)) Send("updated", e.FullPath); else Send("moved", e.OldFullPath, e.FullPath); };
            watcher.EnableRaisingEvents = true;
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
            watcher.Dispose();
            server.Stop();
        }
    }
}
