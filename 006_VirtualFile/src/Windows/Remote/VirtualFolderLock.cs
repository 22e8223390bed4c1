/*
 * Implements the folder side of a remote virtual folder over WebDAV. CreateFileAsync and
 * CreateFolderAsync create the resource with PUT or MKCOL, then send one PROPPATCH per metadata
 * value that is set, and return the server's status description as ASCII bytes. GetChildrenAsync
 * builds its listing from EnumerateChildrenAsync, which reads the folder with PROPFIND and
 * attaches parent ExternalData to each child, and puts any item-lock entry found by a second
 * PROPFIND in front. WriteAsync patches only the modify-time property. Each method creates its own
 * client from ClientScope and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Interface.ResultContext;
using VirtualFile.Windows.FullSync;
using VirtualFile.Windows.FileSystem;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    public partial class VirtualFolderLock : VirtualFileSystemItemLock, IFolder, IFileSystemItem, IVirtualFolder
    {
        /// <summary>
        /// Creates a file under this folder, writing creation time, modification time and
        /// attributes as WebDAV properties after the upload.
        /// </summary>
        public async Task<byte[]> CreateFileAsync(IFileMetadata fileMetadata, Stream content = null)
        {
            // Holds the PUT response description, which becomes the return value once all property
            // patches are done.
            string result;
            using (var client = await DavClientHelper.CreateClientAsync(this.ClientScope))
            {
                // The cast throws InvalidCastException if the settings are not
                // RemoteConnectionSettings; the child URI is the WebDAV form of this folder's path
                // combined with the new name.
                var uri = new Uri(((RemoteConnectionSettings)await this.ConnectionSettingsAsync()).WebDavPath(PathOperations.CombinePaths(base.Path, fileMetadata.Name)));

                if (content == null)
                {
                    // With no stream, an empty body is uploaded, giving a zero-byte file; this
                    // branch writes no trace line.
                    var r = await client.PutFile(uri.AbsoluteUri, new byte[] { });
                    result = r.Description;
                }
                else
                {
                    // The log text is built before the upload so it can be traced together with
                    // the response afterwards.
                    var logMessage = LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' CreateFile '").Append(fileMetadata.Name).Append("' PutFile")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri);
                    var r = await client.PutFile(uri.AbsoluteUri, content);
                    this.Trace.WriteServerLine(logMessage,  ApiLevelTags.AffectedContent, r);
                    result = r.Description;
                }

                // The properties are patched once the PUT has made the resource; each response is
                // only traced.
                if (fileMetadata.CreatedTime != null)
                {
                    var logMessage = LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' CreateFile '").Append(fileMetadata.Name).Append("' Create Property")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri);

                    var name = ExternalDataManager.PropLOCreateTime;
                    // Times are stored as whole Unix seconds, so sub-second precision is dropped;
                    // for example 1970-01-02T00:00:00Z becomes 86400 and is sent as the string
                    // "86400".
                    var val = fileMetadata.CreatedTime?.ToUnixTimeSeconds();
                    // Each property goes in its own PROPPATCH, so three set values mean three
                    // extra round trips after the PUT.
                    var r = await client.PropPatch(uri.AbsoluteUri, new List<WebDav.PropertySet>
                    {
                        new WebDav.PropertySet(name,val.ToString())
                    });

                    this.Trace.WriteServerLine(logMessage,  ApiLevelTags.AffectedMetadata, r);
                }

                if (fileMetadata.ModifyTime != null)
                {
                    var logMessage = LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' CreateFile '").Append(fileMetadata.Name).Append("' Set Property")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri);

                    var name = ExternalDataManager.PropLOModifyTime;
                    var val = fileMetadata.ModifyTime?.ToUnixTimeSeconds();
                    var r = await client.PropPatch(uri.AbsoluteUri, new List<WebDav.PropertySet>
                    {
                        new WebDav.PropertySet(name,val.ToString())
                    });

                    this.Trace.WriteServerLine(logMessage,  ApiLevelTags.AffectedMetadata, r);

                }

                if (fileMetadata.LastAccessTime != null)
                {
                    var logMessage = LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' CreateFile '").Append(fileMetadata.Name).Append("' Set Property")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri);

                    var name = ExternalDataManager.PropFileAttributes;
                    // The attributes enum is sent as its decimal integer value, for example a
                    // value of 32 is sent as "32".
                    var val = (int)fileMetadata.Attributes;
                    var r = await client.PropPatch(uri.AbsoluteUri, new List<WebDav.PropertySet>
                    {
                        new WebDav.PropertySet(name,val.ToString())
                    });

                    this.Trace.WriteServerLine(logMessage,  ApiLevelTags.AffectedMetadata, r);

                }
            }
            // ASCII encoding turns any non-ASCII character in the description into '?'.
            return Encoding.ASCII.GetBytes(result);
        }

        /// <summary>
        /// Creates a subfolder under this folder, writing the same properties as CreateFileAsync
        /// after MKCOL.
        /// </summary>
        public async Task<byte[]> CreateFolderAsync(IFolderMetadata folderMetadata)
        {
            string result;

            using (var client = await DavClientHelper.CreateClientAsync(this.ClientScope))
            {               
                // Same URI construction as in CreateFileAsync: this folder's path plus the new
                // folder's name, mapped to a WebDAV URI.
                var uri = new Uri(((RemoteConnectionSettings)await this.ConnectionSettingsAsync()).WebDavPath(PathOperations.CombinePaths(base.Path, folderMetadata.Name)));
                // MKCOL is sent before the property patches, as the PUT is for files; its
                // description is returned as ASCII bytes.
                var response = await client.Mkcol(uri.AbsoluteUri);
                result = response.Description;

                if (folderMetadata.CreatedTime != null)
                {

                    var name = ExternalDataManager.PropLOCreateTime;
                    // Converted to Unix seconds exactly as for files, so a file and a folder
                    // created with the same metadata get the same property strings.
                    var val = folderMetadata.CreatedTime?.ToUnixTimeSeconds();
                    var r = await client.PropPatch(uri.AbsoluteUri, new List<WebDav.PropertySet>
                    {
                        new WebDav.PropertySet(name,val.ToString())
                    });

                    this.Trace.WriteServerLine( LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' CreateFolder '").Append(folderMetadata.Name).Append("' Create Property")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri),  ApiLevelTags.AffectedMetadata, r);

                }

                if (folderMetadata.ModifyTime != null)
                {

                    var name = ExternalDataManager.PropLOModifyTime;
                    var val = folderMetadata.ModifyTime?.ToUnixTimeSeconds();
                    var r = await client.PropPatch(uri.AbsoluteUri, new List<WebDav.PropertySet>
                    {
                        new WebDav.PropertySet(name,val.ToString())
                    });

                    this.Trace.WriteServerLine( LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' CreateFolder '").Append(folderMetadata.Name).Append("' Set Property")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri),  ApiLevelTags.AffectedMetadata, r);

                }

                if (folderMetadata.LastAccessTime != null)
                {

                    var name = ExternalDataManager.PropFileAttributes;
                    // Sent as the integer value of the attributes, matching the file case so both
                    // item kinds are read back the same way.
                    var val = (int)folderMetadata.Attributes;
                    var r = await client.PropPatch(uri.AbsoluteUri, new List<WebDav.PropertySet>
                    {
                        new WebDav.PropertySet(name,val.ToString())
                    });

                    this.Trace.WriteServerLine(LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' CreateFolder '").Append(folderMetadata.Name).Append("' Set Property")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri),  ApiLevelTags.AffectedMetadata, r);

                }
            }
            // The MKCOL description is returned even if the later PROPPATCH calls fail, because
            // their responses are only traced.
            return Encoding.ASCII.GetBytes(result);
        }

        /// <summary>
        /// Reports the whole listing in a single batch and then marks it final, so callers get no
        /// paging.
        /// </summary>
        public async Task GetChildrenAsync(string pattern, IOperationContext operationContext, IFolderListingResultContext resultContext)
        {
            // The normal children are fetched first, but they are added to the result only after
            // the lock entry so that the lock entry comes first.
            var all = await EnumerateChildrenAsync(pattern);

            var result = new List<FileSystemItemMetadataExt>();

            string freshItemLockUri;
            using (var client = await DavClientHelper.CreateClientAsync(this.ClientScope))
            {
                // The lock lookup targets this path joined to the pattern with "/", converted by
                // ConvertPathToLockUri into the lock URI space.
                var r = await client.Propfind(base.ConnectionSettings.ConvertPathToLockUri(base.Path+"/"+pattern), new PropfindParameters
                {
                    CustomProperties = WebDavRequest.GetXmlFor3LPTwo("v"),
                    Namespaces = WebDavRequest.GetKV3LPAttributes()
                });

                // The && chain stops at the first false test, so Resources[0] is read only when
                // the response is not 404 and holds at least one resource, and the entry is added
                // only if its URI lies under ItemLockUri.
                if(r.StatusCode != (int)HttpStatusCode.NotFound &&
                    r.Resources.Count > 0 &&
                    r.Resources[0].Uri.StartsWith(ConnectionSettings.ItemLockUri))
                {
                    freshItemLockUri = r.Resources[0].Uri;
                    // The lock entry carries only its URI in ExternalData; no name or times are
                    // set on it.
                    result.Add(new VirtualItemLockMetadata
                    {
                        ExternalData = freshItemLockUri
                    });
                }
            }

            result.AddRange(all);

            await resultContext.ReportResult(result);
            // The total count includes the lock entry when one was added, so it can be one more
            // than the number of real children.
            await resultContext.ReportChildrenTotalCount(result.Count);
            // Set after both reports so the listing is not marked complete before its items and
            // count are delivered.
            resultContext.IsFinal = true;
        }

        public async Task<IEnumerable<FileSystemItemMetadataExt>> EnumerateChildrenAsync(string pattern)
        {
            var result = new List<FileSystemItemMetadataExt>();
            using (var client = await DavClientHelper.CreateClientAsync(this.ClientScope))
            {
                var uri = new Uri(this.RemotePath);
                if (!uri.AbsolutePath.EndsWith("/"))
                {
                    uri = new Uri(base.RemotePath + "/");
                }
                var resources = await client.Propfind(uri.AbsoluteUri,
                    new PropfindParameters
                    {
                        CustomProperties = WebDavRequest.GetXmlFor3LP(),
                        Namespaces = WebDavRequest.GetKV3LPAttributes()
                    });

                // Only 200 or 207 Multi-Status responses are read; any other status gives an empty
                // list without throwing.
                if (resources.StatusCode == 200 || resources.StatusCode == 207)
                {
                    foreach (var item in resources.Resources)
                    {
                        // Resource URIs are compared as paths, so the entry equal to the folder's
                        // AbsolutePath, such as "/dav/a/", is the folder itself and is skipped.
                        if (item.Uri == uri.AbsolutePath)
                            continue;

                        // The parent is looked up within the same response; for direct children
                        // that is the folder's own entry.
                        var r = resources.Resources.FirstOrDefault(x => x.Uri == item.GetParentUri());
                        // When the parent is not in the response, parentData stays null and is
                        // passed as null to AddParentData.
                        var parentData = r != null ? ((VirtualFileSystemItemMetadata)VirtualFileSystemItemMetadata.ConvertFrom(r, UpdateResourceType.Search)).ExternalData : null;
                        var m = VirtualFileSystemItemMetadata.ConvertFrom(item, UpdateResourceType.Search);
                        var s = (VirtualFileSystemItemMetadataExt)VirtualFileSystemItemMetadataExt.ConvertFrom(m);
                        // Each child's ExternalData is replaced by the result of merging in its
                        // parent's ExternalData.
                        s.ExternalData = ExternalDataManager.AddParentData(s.ExternalData, parentData);
                        result.Add(s);
                    }
                }
            }

            return result;
        }

        public async Task WriteAsync(IFolderMetadata folderMetadata, IOperationContext operationContext = null)
        {
            // Only LastWriteTime is written; with it null the method makes no request at all.
            if(folderMetadata.LastWriteTime != null)
            {
                // RemotePath is used as it is here, with no trailing slash added, unlike in
                // EnumerateChildrenAsync.
                var uri = new Uri(RemotePath);
                using (var client = await DavClientHelper.CreateClientAsync(this.ClientScope))
                {                    
                    var name = ExternalDataManager.PropLOModifyTime;
                    // Written to the same modify-time property that the create methods use, as
                    // whole Unix seconds.
                    var val = folderMetadata.LastWriteTime?.ToUnixTimeSeconds();
                    var r = await client.PropPatch(uri.AbsoluteUri, new List<WebDav.PropertySet>
                    {
                        new WebDav.PropertySet(name,val.ToString())
                    });

                    this.Trace.WriteServerLine( LogMessageBuilder.StartBuild()
                        .Append("Folder '").Append(this.Path).Append("' Write Set Property")
                        .Append(", ServerName=").Append(client.Params.BaseAddress.AbsoluteUri)
                        .Append(", RemotePath=").Append(uri.AbsoluteUri),  ApiLevelTags.AffectedMetadata, r);

                }
            }
        }
    }
}
