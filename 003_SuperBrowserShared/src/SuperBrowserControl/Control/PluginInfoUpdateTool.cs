using System;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model.Plugin;

namespace SuperBrowserControl.Control
{
    /// <summary>
    /// Keeps a built-in plugin package current in the client's plugin folder: its info file (&lt;name&gt;.txt:
    /// {"md5","filesize"}) and the package come from the plugin's zip_url (PluginConfig), else the update address
    /// (…&amp;download=&lt;file&gt;); a package that fails its size or MD5 is refused, a good one is unpacked into a new
    /// versioned folder (PluginPathInfo), again when its unpacked files no longer match, and its template file
    /// (TEMPLATE_FILE) is registered in PluginPath.
    /// </summary>
    public class PluginInfoUpdateTool
    {
        public const string TEMPLATE_FILE = "sbconfig.json";

        private static readonly PluginInfoUpdateTool instance = new PluginInfoUpdateTool();

        public static PluginInfoUpdateTool GetInstance()
        {
            return instance;
        }

        public bool CheckIfNeedUpdateOrPluginZipExist(string fileName, string path)
        {
            string zip = Path.Combine(path, fileName);
            string txtName = Path.GetFileNameWithoutExtension(fileName) + ".txt";
            string url = PluginConfig.GetPluginUrl(fileName) ?? DownloadUrl(fileName);
            // one check at a time: the versions of all plugins are saved together (PluginPathInfo)
            lock (instance)
            {
                try
                {
                    if (url == null)
                        return File.Exists(zip);
                    JObject info;
                    using (var client = new WebClient())
                    {
                        info = JObject.Parse(client.DownloadString(url.Replace(fileName, txtName)));
                        if (!Matches(zip, info))
                        {
                            string temp = zip + ".download";
                            client.DownloadFile(url, temp);
                            if (!Matches(temp, info))
                            {
                                File.Delete(temp);
                                BrowserUtilTool.BrowserLogW(nameof(PluginInfoUpdateTool), $"{fileName}: size or md5 does not match, refused");
                                return false;
                            }
                            File.Delete(zip);
                            File.Move(temp, zip);
                            File.WriteAllText(Path.Combine(path, txtName), info.ToString());
                        }
                    }
                    PluginPathInfo pathInfo = PluginPathInfo.Load(fileName);
                    PluginPathVersion current = pathInfo.Get();
                    // 新包、别处（另一客户端）的版本，或已解压的文件与记录不符：解压到新的版本目录
                    if (current == null || current.clientVersion != info["md5"].ToString() || !current.installPath.StartsWith(zip.GetPath()) || !BuiltinPluginModel.CheckPluginPath(current.installPath, current.files))
                    {
                        pathInfo.PluginUrl = zip;
                        pathInfo.Create(zip, url);
                        current = pathInfo.Get();
                        current.clientVersion = info["md5"].ToString();
                    }
                    PluginPath.Add(ClientModel.ClientId, Path.Combine(current.installPath, TEMPLATE_FILE), fileName);
                    return true;
                }
                catch (Exception ex)
                {
                    BrowserUtilTool.BrowserLogW(nameof(PluginInfoUpdateTool), $"{fileName}: {ex.Message}");
                    return false;
                }
            }
        }

        private static string DownloadUrl(string fileName)
        {
            string downloadUrl = NetControlInfoCollectionModel.Instance.GetCurUpdateUrl((int)NetworkConst.TcpType.KErrorRepairPluginUpdata);
            return downloadUrl == null ? null : $"{downloadUrl}?req={Uri.EscapeDataString(ClientModel.ClientId)}&download={fileName}";
        }

        private static bool Matches(string file, JObject info)
        {
            return File.Exists(file) && new FileInfo(file).Length == info["filesize"].ToObject<long>() && BrowserUtilTool.ComputeMD5(file) == info["md5"].ToString();
        }
    }
}
