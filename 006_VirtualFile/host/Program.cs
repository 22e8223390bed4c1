using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using VirtualFile;
using VirtualFile.Windows.Local;

namespace MelroNex
{
    /// <summary>
    /// Host of the VirtualFile engine: MelroNex.exe PIPE. It takes the main program's DataInfo JSON on pipe
    /// PIPE (NoticeShared's pipe): Type 0 starts the engine on localPath over the remote storage (serverUrl, a
    /// file: address of a folder or an http: WebDAV server, with serverDataPath) with the user's permission, 1 starts it again,
    /// 2 stops it and ends the host.
    /// </summary>
    internal static class Program
    {
        private static VirtualFile.Windows.Engines.Engine engine;
        private static readonly ManualResetEvent stopped = new ManualResetEvent(false);

        private static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: MelroNex.exe PIPE");
                return;
            }
            var server = new NoticeShared.NamedPipeServer(args[0], OnData);
            new Thread(server.StartPipeServer) { IsBackground = true }.Start();
            stopped.WaitOne();
            server.StopPipeServer();
        }

        private static void OnData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return;
            var info = JObject.Parse(data);
            var type = (int)info["Type"];
            if (type == 1 && engine != null)
            {
                engine.Stop();
                engine.Start();
                return;
            }
            engine?.Dispose();
            engine = null;
            if (type == 2)
            {
                stopped.Set();
                return;
            }
            var server = new Uri((string)info["serverUrl"]);
            var permission = info["permission"] as JObject;
            var settings = new Settings
            {
                UserFileSystemRootPath = (string)info["localPath"],
                // A folder (file:) is served by the local engine, a WebDAV server (http:) by the remote one.
                RemoteStorageRootPath = server.IsFile ? Path.Combine(server.LocalPath, (string)info["serverDataPath"] ?? "")
                    : server.AbsoluteUri.TrimEnd('/') + "/" + ((string)info["serverDataPath"] ?? "").Trim('/'),
                CanRename = (bool?)permission?["rename"] ?? true,
                CanUpload = (bool?)permission?["upload"] ?? true,
                CanDelete = (bool?)permission?["delete"] ?? true,
            };
            engine = server.IsFile ? new EngineLocal(settings) : new VirtualFile.Windows.Remote.EngineRemote(settings);
            engine.Start();
        }
    }
}
