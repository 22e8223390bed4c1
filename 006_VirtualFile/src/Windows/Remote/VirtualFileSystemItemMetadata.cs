/*
 * Turns a WebDAV resource into file-system metadata. Attributes and creation and modification
 * times are read from custom properties stored as integers, falling back to Normal and to the
 * server's own dates when a property is missing or not a number. The result also carries the ETag
 * and a compact JSON string with the resource's URI and ETag.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VirtualFile.Interface.File;
using VirtualFile.Windows.FullSync;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// Metadata of a server resource: the times and attributes the remote wrote as its own properties
    /// (the server's own when it has none), and its external data (server address and ETag).
    /// </summary>
    public class VirtualFileSystemItemMetadata : FileSystemItemMetadata
    {
        /// <summary>
        /// Compact JSON of the form {"uri":...,"etag":...}, filled by ConvertFrom.
        /// </summary>
        public string ExternalData { get; set; }

        public static IFileSystemItemMetadata ConvertFrom(WebDavResource resource, UpdateResourceType type)
        {
            // The stored number is cast straight to FileAttributes; an absent or non-numeric
            // property gives Normal.
            var attributes = Property(resource, ExternalDataManager.PropFileAttributes) is long a ? (FileAttributes)a : FileAttributes.Normal;
            // The property holds Unix seconds, turned into a UTC DateTime; without it the server's
            // LastModifiedDate is used. The value also serves as access and change time below.
            var modified = Property(resource, ExternalDataManager.PropLOModifyTime) is long m ? DateTimeOffset.FromUnixTimeSeconds(m).UtcDateTime : resource.LastModifiedDate;
            return new VirtualFileSystemItemMetadata
            {
                Name = resource.Name,
                Attributes = resource.IsCollection ? attributes & ~FileAttributes.Normal | FileAttributes.Directory : attributes & ~FileAttributes.Directory,
                FileSize = resource.IsCollection ? 0 : resource.Size,
                CreationTime = Property(resource, ExternalDataManager.PropLOCreateTime) is long c ? DateTimeOffset.FromUnixTimeSeconds(c).UtcDateTime : resource.CreationDate,
                LastWriteTime = modified,
                LastAccessTime = modified,
                ChangeTime = modified,
                ETag = resource.ETag,
                ExternalData = new JObject { ["uri"] = resource.Uri, ["etag"] = resource.ETag }.ToString(Formatting.None)
            };
        }

        /// <summary>
        /// Null when the property is missing or does not parse as a long, which makes the "is long"
        /// patterns above fall back.
        /// </summary>
        private static long? Property(WebDavResource resource, string name)
        {
            return resource.Properties.TryGetValue(name, out var value) && long.TryParse(value, out var number) ? number : null;
        }
    }
}
