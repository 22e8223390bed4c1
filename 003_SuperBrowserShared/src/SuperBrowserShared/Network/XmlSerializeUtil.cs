using System.IO;
using System.Xml.Serialization;

namespace SuperBrowserShared.Network
{
    public static class XmlSerializeUtil
    {
        /// <summary>
        /// The file read as a T; default when it is missing.
        /// </summary>
        public static T ReadFromXmlFile<T>(string path)
        {
            if (!File.Exists(path))
                return default(T);
            using (var stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
