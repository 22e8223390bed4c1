using System.Collections.Generic;

namespace SuperBrowserCommonShared.IPC
{
    /// <summary>
    /// 一条 IPC 消息：JSON 文本加上附加头
    /// </summary>
    public class DataStream
    {
        private readonly Dictionary<string, string> heads = new Dictionary<string, string>();

        public DataStream(string data)
        {
            this.Data = data;
        }

        public string Data { get; private set; }

        public void SetHead(string key, string value)
        {
            // Setting the same key again replaces its value; keys are case-sensitive.
            this.heads[key] = value;
        }

        public string GetHead(string key)
        {
            // A missing head gives null.
            this.heads.TryGetValue(key, out var value);
            return value;
        }
    }
}
