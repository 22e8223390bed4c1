using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Program.Tests.FenviDex
{
    /// <summary>
    /// A loopback update server: Bundle.zip holding one entry ("new version"), md5.json (its zipmd5 given,
    /// or the real one) and, at any other path, the update list set in List.
    /// </summary>
    internal sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener http = new HttpListener();

        public string Url { get; }

        public byte[] List { get; set; }

        public UpdateServer(string entry, string zipMd5 = null)
        {
            byte[] app = Encoding.UTF8.GetBytes("new version"), zip;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (var s = z.CreateEntry(entry).Open()) s.Write(app, 0, app.Length);
                zip = ms.ToArray();
            }
            byte[] md5List = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { zipmd5 = zipMd5 ?? Md5(zip), files = new[] { new { FileName = entry, Md5 = Md5(app) } } }));

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            http.Prefixes.Add(Url);
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = http.GetContext();
                        string path = ctx.Request.Url.AbsolutePath;
                        byte[] body = path.EndsWith(".zip") ? zip : path.EndsWith("md5.json") ? md5List : List;
                        ctx.Response.ContentLength64 = body.Length;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        private static string Md5(byte[] data) => BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant();

        public void Stop() => http.Stop();

        public void Dispose() => http.Close();
    }
}
