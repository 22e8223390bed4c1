/*
 * Tracks the queue of unpacked plugin versions on disk for each plugin name, and saves every
 * plugin's record to loadPath.cache in the app cache folder. Load returns one shared instance per
 * name and restores its queue from that cache. Create unpacks a package into a new timestamped
 * directory, deletes older queued versions and saves. Get then hands out a queued version by ready
 * time. SetPluginIsReady and SetExpired delete the directories of old versions, and FilesOf maps a
 * path back to the file list of the version holding it, all sharing the static dictionary that
 * Load, FilesOf and SaveToFile lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

using System.Collections;
using System.IO.Compression;
namespace SuperBrowserShared.Model.Plugin
{
    public class PluginPathInfo
    {
        public static String TAG = "PluginPathInfo";

        public static Boolean isEnable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Deletes the version's directory on a background thread; the entry itself stays in the
        /// queue.
        /// </summary>
        private void AddClearEvent(PluginPathVersion obj)
        {
            DeletePluginDir(obj.installPath);
        }

        private void AddToVersionList(PluginPathVersion v)
        {
            // Dequeues and synchronously deletes up to three of the oldest queued versions before
            // adding the new one, so with four queued only the newest of those survives; the cache
            // is rewritten afterwards.
            int MAX_PATHS = 3;
            while (MAX_PATHS-- > 0 && pathVersions.Count > 0)
            {
                pathVersions.Dequeue().Clear();
            }
            pathVersions.Enqueue(v);
            SaveToFile();
        }

        /// <summary>
        /// Writes every loaded plugin's record, not just this one: name, version_sign, pathVersions
        /// and PluginUrl are serialized, while PluginPathDefault is skipped by JsonIgnore.
        /// </summary>
        private void SaveToFile()
        {
            lock (pluginInfoDic)
                File.WriteAllText(cachePath, JsonConvert.SerializeObject(pluginInfoDic));
        }
        private static String cachePath
        {
            get
            {
                return IoUtil.AppCachePath.combin("loadPath.cache");
            }
        }

        private void init()
        {
            pathVersions = new Queue<PluginPathVersion>();
            // 上次保存的版本（loadPath.cache）
            var saved = File.Exists(cachePath) ? JsonConvert.DeserializeObject<Dictionary<String, PluginPathInfo>>(File.ReadAllText(cachePath)) : null;
            // Only versions whose directory still exists are restored, in their saved order.
            if (saved != null && saved.TryGetValue(name, out PluginPathInfo info) && info.pathVersions != null)
            {
                pathVersions = new Queue<PluginPathVersion>(info.pathVersions.Where(v => Directory.Exists(v.installPath)));
                PluginUrl = info.PluginUrl;
            }
        }

        private void DeletePluginDir(String dir)
        {
            try
            {
                // Empty paths are ignored; deletion runs on the thread pool so the caller is not
                // blocked, and a failure is only logged.
                if (!String.IsNullOrEmpty(dir))
                {
                    Task.Run(() =>
                    {
                        try
                        {
                            if (Directory.Exists(dir))
                                Directory.Delete(dir, true);
                        }
                        catch (Exception e)
                        {
                            //可能文件正在被使用中,不允许移动
                            Console.Error.WriteLine(e.StackTrace);
                        }
                    });
                }
            }
            catch (Exception e)
            {

            } 
        }

        static PluginPathInfo()
        {
            // isEnable always returns true, so the dictionary is always created here before Load
            // or FilesOf lock on it.
            if (isEnable)
            {
                TAG = "PluginPathInfo";
                pluginInfoDic = new Dictionary<string, PluginPathInfo>();
            }
        }
        static Dictionary<String, PluginPathInfo> pluginInfoDic;
        public static PluginPathInfo Load(String name)
        {
            lock (pluginInfoDic)
            {
                // The first Load for a name builds and restores the instance under the lock, so
                // every later caller for that name shares the same object and queue.
                if (!pluginInfoDic.TryGetValue(name, out PluginPathInfo info))
                {
                    info = new PluginPathInfo { name = name };
                    info.init();
                    pluginInfoDic[name] = info;
                }
                return info;
            }
        }

        // 某插件目录（或其中文件）所属版本记录的文件列表
        public static Newtonsoft.Json.Linq.JArray FilesOf(String path)
        {
            // Matches by string prefix across every plugin's versions and returns the first
            // match's files; a path inside a version's installPath yields that version's list, and
            // no match gives null.
            lock (pluginInfoDic)
                return pluginInfoDic.Values.SelectMany(i => i.pathVersions).FirstOrDefault(v => path.StartsWith(v.installPath))?.files;
        }

        public string name;
        public long version_sign;
        public Queue<PluginPathVersion> pathVersions;

        public string PluginUrl;
        public void SetExpired(String installPath)
        {
            // The default plugin directory is never deleted; any other path must equal a queued
            // installPath exactly, and only the first match is cleared.
            if(installPath.pathEquals(PluginPathDefault))
            {
            }
            else
            {
                foreach(var pv in pathVersions)
                {
                    if (pv.installPath == installPath)
                    {
                        AddClearEvent(pv);
                        break;
                    }
                }
            }
        }
        [JsonIgnore]
        public String PluginPathDefault
        {
            // Create builds each version directory as this path's text with the creation timestamp
            // appended.
            get
            {
                return PluginUrl.GetPath().combin("plugin");
            }
        }
        public void Create(String pluginFile = "", String url = "")
        {
            
             //初始化
             PluginPathVersion v = new PluginPathVersion();
             v.pluginUrl = url; // plugin 地址
             v.name = name;
             // Starting one below now makes the first candidate the current millisecond; each
             // clash with an existing path bumps it by one, e.g. 1000 taken gives 1001, so each
             // directory gets its own createTime.
             v.createTime = DateTime.Now.TotalMilliseconds() - 1;
             // 创建唯一的文件夹
             do
             {
                 v.createTime++;
                 v.installPath = PluginPathDefault + v.createTime.safeString();
             } while (IoUtil.exists(v.installPath));
             v.pluginFile = pluginFile;

             //解压 并保存
             v.Unzip();
             // Unzip sets readyTime to createTime, so Get can return the version once it is
             // queued.
             AddToVersionList(v);
        }

        private void SetPluginIsReady(long time)
        {
            if (pathVersions.Count > 0)
            {
                Task.Run(() =>
                {
                    PluginPathVersion v;
                    // Dequeues oldest first while more than one version remains, deleting those
                    // created before time; at least one version always stays queued.
                    while (pathVersions.Count > 1 && ( v = pathVersions.Dequeue()) != null &&  v.createTime < time)
                    {
                        v.Clear();
                    }
                });
            }
        }
        

        public static void SetPluginIsReady()
        {
            if (isEnable)
            {
                // Passes the same current time to every loaded plugin, so each drops versions
                // created before this call.
                foreach (var kv in pluginInfoDic)
                {
                    kv.Value.SetPluginIsReady( DateTime.Now.TotalMilliseconds());
                }
            }
        }

        public PluginPathVersion Get(long readyTime = Int64.MaxValue)
        {
            PluginPathVersion v = null;

            //APP专用
            if (v == null)
            {
                // Takes the oldest queued version whose readyTime is at or before the limit. The
                // default Int64.MaxValue accepts any, so the head of the queue comes back. E.g.
                // readyTimes [1200, 900] with limit 1000 give the 900 one, and an empty queue
                // gives null.
                v = pathVersions.FirstOrDefault(a => a.readyTime <= readyTime);
            }
            if (v == null)
            { 
                return null;
            }
            else
            {
                return v;
            }
        }
    }
}
