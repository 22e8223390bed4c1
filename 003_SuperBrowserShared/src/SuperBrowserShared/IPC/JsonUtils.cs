using System.Text;
using Newtonsoft.Json;

namespace SuperBrowserShared.IPC
{
    public static class JsonUtils
    {
        /// <summary>
        /// UTF-8 bytes of a string as it is, or of any other value's JSON.
        /// </summary>
        public static byte[] ToJsonBuffer(object data)
        {
            return Encoding.UTF8.GetBytes(data as string ?? JsonConvert.SerializeObject(data));
        }

        public static string ToStringUTF8(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
    }
}
