using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VirtualFile.Windows.FullSync;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// What a PROPFIND asks for besides the server's properties: the three properties the remote writes
    /// (creation time, modification time, attributes) and the namespace they stand in.
    /// </summary>
    public static class WebDavRequest
    {
        private static readonly string[] Properties = { ExternalDataManager.PropLOCreateTime, ExternalDataManager.PropLOModifyTime, ExternalDataManager.PropFileAttributes };

        public static IReadOnlyCollection<XName> GetXmlFor3LP() => Properties.Select(p => XName.Get(p, WebDavClient.PropertyNamespace)).ToList();

        /// <summary>
        /// The same properties, for a request whose namespace prefix is prefix.
        /// </summary>
        public static IReadOnlyCollection<XName> GetXmlFor3LPTwo(string prefix) => GetXmlFor3LP();

        /// <summary>
        /// The namespace attributes of the request (prefix, namespace).
        /// </summary>
        public static IDictionary<string, string> GetKV3LPAttributes() => new Dictionary<string, string> { ["v"] = WebDavClient.PropertyNamespace };
    }
}
