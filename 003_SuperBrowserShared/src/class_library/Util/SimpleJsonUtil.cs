using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace class_library.Util
{
    //json files under the per-user app data folder
    public class SimpleJsonUtil
    {
        public static readonly string APP_DIR_NAME = "SuperBrowser";

        public static SimpleJsonUtil SimpleJsonInstance { get; } = new SimpleJsonUtil();

        /// <summary>
        /// The path is computed again on every read, under LocalApplicationData\SuperBrowser.
        /// </summary>
        public string APP_DATA_DIR_PATH => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), APP_DIR_NAME);

        public string APP_CONFIG_DIR => Path.Combine(APP_DATA_DIR_PATH, "Config");

        //读取，文件不存在或内容不对时返回默认值
        public T DoDe<T>(string path)
        {
            try
            {
                // Read and parse errors are swallowed. A missing file and a corrupt file both give
                // default(T), which is null for reference types.
                return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8)) : default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void DoSe(string path, object obj)
        {
            // Parent folders are created first. The path must include a directory part.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Any existing file is overwritten.
            File.WriteAllText(path, JsonConvert.SerializeObject(obj), Encoding.UTF8);
        }
    }
}
