using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace SuperBrowserShared
{
    public static class GXmlHelper
    {
        /// <summary>
        /// First node of the file that matches xpath; null when the file is missing or unreadable,
        /// the path is not valid XPath, or nothing matches.
        /// </summary>
        public static XmlNode GetSingleNode(string path, string xpath)
        {
            if (!File.Exists(path))
                return null;
            try
            {
                var doc = new XmlDocument();
                doc.Load(path);
                return doc.SelectSingleNode(xpath);
            }
            catch (XmlException)
            {
                return null;
            }
            catch (XPathException)
            {
                return null;
            }
        }
    }
}
