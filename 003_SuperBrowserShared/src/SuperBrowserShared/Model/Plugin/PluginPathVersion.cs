/*
 * Holds one unpacked plugin version: its package file, install directory, timestamps and a
 * manifest of the unpacked files, saved as part of its parent's cache record.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using SuperBrowserCommonShared.Browser;

using System.IO.Compression;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Plugin
{
    public class PluginPathVersion : IPluginVersion
    {
        private string _name, _pluginFile, _pluginUrl;
        public string _installPath;

        public string name { get => _name; set => _name = value; }
        public string pluginFile { get => _pluginFile; set => _pluginFile = value; }
        public string pluginUrl { get => _pluginUrl; set => _pluginUrl = value; }
        public string installPath { get => _installPath; set => _installPath = value; }

        public long version;
        public long createTime;
        public long useTime;
        public long readyTime;
        public string clientVersion;

        /// <summary>unpacked files: filename, md5, filesize (BuiltinPluginModel.CheckPluginPath)</summary>
        public JArray files;

        /// <summary>
        /// Deletes the whole install directory synchronously and only logs the message on failure.
        /// </summary>
        public void Clear()
        {
            try
            {
                if (System.IO.Directory.Exists(installPath))
                    System.IO.Directory.Delete(installPath, true);
            }
            catch (System.Exception e)
            {
                System.Console.Error.WriteLine(e.Message);
            }
        }

        // 解压插件包到本版本的目录，并记录各文件的 md5 和大小
        public void Unzip()
        {
            // ExtractToDirectory throws if a target file already exists, which Create avoids by
            // choosing a directory that does not exist yet.
            ZipFile.ExtractToDirectory(pluginFile, installPath);
            files = new JArray();
            foreach (var file in System.IO.Directory.GetFiles(installPath, "*", System.IO.SearchOption.AllDirectories))
                files.Add(new JObject { ["filename"] = file.Substring(installPath.Length + 1).Replace('/', '\\'), ["md5"] = BrowserUtilTool.ComputeMD5(file), ["filesize"] = new System.IO.FileInfo(file).Length });
            // Setting readyTime last means the version counts as ready only after the manifest is
            // complete.
            readyTime = createTime;
        }
    }
}
