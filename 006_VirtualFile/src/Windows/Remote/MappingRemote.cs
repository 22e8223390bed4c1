/*
 * Translates between paths under the local sync root and addresses on the remote storage, and
 * builds item metadata from a WebDAV PROPFIND answer. MapPath and ReverseMapPath work in opposite
 * directions over the two roots, which are read from the engine's settings on each access.
 * ReverseMapItemAsync uses ReverseMapPath to store the item's ETag under its local relative path
 * before returning metadata. IsModifiedAsync compares a local item against such metadata.
 */
using System;
using VirtualFile.Interface;
using VirtualFile.Windows.FileSystem;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VirtualFile.Windows.Remote
{
    public class MappingRemote : IMapping
    {
        /// <summary>
        /// Supplies both the root settings and the WebDAV client used by ReverseMapItemAsync.
        /// </summary>
        private readonly EngineRemote engine;

        public string localRoot => engine.settings.UserFileSystemRootPath;

        public string serviceRoot => engine.settings.RemoteStorageRootPath.TrimEnd('/');

        internal MappingRemote(EngineRemote engine) { this.engine = engine; }

        /// <summary>
        /// The server address of a path relative to the sync root (each name escaped).
        /// </summary>
        public string MapPath(string userFileSystemPath)
        {
            var names = userFileSystemPath.Replace(Path.DirectorySeparatorChar, '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return serviceRoot + string.Concat(names.Select(n => "/" + Uri.EscapeDataString(n)));
        }

        /// <summary>
        /// The path relative to the sync root ("/a/b.txt") of a server address or path, null outside the root.
        /// </summary>
        public string ReverseMapPath(string remoteStorageUri)
        {
            var root = new Uri(serviceRoot + "/").AbsolutePath;
            // A relative address resolves against the root, while an absolute one keeps its own
            // path; a single trailing slash is added so that the root itself also matches.
            var path = new Uri(new Uri(serviceRoot + "/"), remoteStorageUri).AbsolutePath.TrimEnd('/') + "/";
            // With root "/dav/", the path "/dav/a/b%20c.txt/" keeps its leading slash, loses the
            // trailing one, and unescapes to "/a/b c.txt"; the root itself yields "".
            return path.StartsWith(root) ? Uri.UnescapeDataString(path.Substring(root.Length - 1).TrimEnd('/')) : null;
        }

        public async Task<FileSystemItemMetadataExt> ReverseMapItemAsync(string remoteStorageUri)
        {
            if (remoteStorageUri == null) throw new ArgumentNullException("remoteStorageUri");
            WebDav.PropfindResponse response;
            // The first response entry is taken as the requested item itself.
            response = await engine.dav.PropfindAsync(remoteStorageUri);
            // The server state seen last (its ETag), which a write must be based on.
            VirtualFile.Windows.FullSync.ExternalDataManager.SetLocalFileStateIdentifier(ReverseMapPath(remoteStorageUri), response[0].ETag);

            return new FileSystemItemMetadataExt
            {
                Uri = remoteStorageUri,
                ItemName = response[0].Name,
                Size = response[0].Size,
                CreationTimeUtc = response[0].CreationDate.ToUniversalTime(),
                LastWriteTimeUtc = response[0].LastModifiedDate.ToUniversalTime(),
                LastAccessTimeUtc = response[0].LastModifiedDate.ToUniversalTime(),
                LastMetadataChangeTimeUtc = response[0].LastModifiedDate.ToUniversalTime(),
                IsRegularFile = !response[0].IsCollection,
                IsDirectory = response[0].IsCollection,
                PlaceholderState = PlaceholderState.Placeholder | PlaceholderState.Partial,

                ChangeTimeUtc = response[0].LastModifiedDate,
                AllocationSize = response[0].Size,
                IsArchive = false,
                ExtendedItemInfo = null,
                ETag = response[0].ETag
            };
        }

        public FileSystemItemMetadataExt GetUserFileSystemItemMetadata(object remoteStorageItem) { return default(FileSystemItemMetadataExt); }

        public async Task<bool> IsModifiedAsync(string userFileSystemPath, FileSystemItemMetadataExt remoteStorageItemMetadata,
            ILogger logger)
        {
            if (logger == null) throw new ArgumentNullException("logger");
            // A directory counts as size 0, and any difference in write time, creation time, size
            // or kind reports a change.
            return
                System.IO.File.GetLastWriteTimeUtc(userFileSystemPath) != remoteStorageItemMetadata.LastWriteTimeUtc ||
                System.IO.File.GetCreationTimeUtc(userFileSystemPath) != remoteStorageItemMetadata.CreationTimeUtc ||
                (Directory.Exists(userFileSystemPath) ? 0 : new System.IO.FileInfo(userFileSystemPath).Length) != remoteStorageItemMetadata.Size ||
                (System.IO.File.GetAttributes(userFileSystemPath) & System.IO.FileAttributes.Directory) != 0 !=
                remoteStorageItemMetadata.IsDirectory;
        }

        internal static bool IsModified(string filePath1, string filePath2) { return default(bool); }
    }
}
