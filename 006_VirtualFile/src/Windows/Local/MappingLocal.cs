/*
 * Converts between relative user paths that use '/' separators and absolute local paths under a
 * service root, and builds item metadata from what is on disk. MapPath and ReverseMapPath are
 * inverse string transforms over serviceRoot. ReverseMapItemAsync uses ReverseMapPath only as a
 * guard before probing the disk on a thread-pool task. IsModifiedAsync checks whether the stored
 * item and the user path are both directories or both not, then hands files to the static
 * IsModified. Both roots are set once at construction and only read after that.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VirtualFile.Interface;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.FileSystem;


namespace VirtualFile.Windows.Local
{
    public class MappingLocal : IMapping
    {
        private readonly Engine engine;

        /// <summary>
        /// Root used by GetAbsoluteUri and exposed read-only through localRoot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string localRootPath;

        /// <summary>
        /// Root that MapPath prepends and ReverseMapPath strips; whether it ends in a separator
        /// changes the boundary check in ReverseMapPath.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string serviceRootPath;

        public string localRoot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return localRootPath;
            }
        }

        public string serviceRoot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return serviceRootPath;
            }
        }

        /// <summary>
        /// Roots are stored as given, with no validation; a null serviceRoot makes the later
        /// mapping calls throw inside their own catch blocks and return null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MappingLocal(Engine engine, string localRoot, string serviceRoot)
        {
            try
            {
                this.engine = engine;
                this.localRootPath = localRoot;
                this.serviceRootPath = serviceRoot;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Example: serviceRoot "C:\svc" and "/docs/a.txt" become "\docs\a.txt", then "docs\a.txt",
        /// then "C:\svc\docs\a.txt". The trim matters because Path.Combine returns its second
        /// argument alone when that argument is rooted. A null input throws and yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string MapPath(string userFileSystemPath)
        {
            string result;
            try
            {

                // Mapping rules:

                // 1. The '/' directory separator character, if present, is converted to DirectorySeparatorChar.
                // 2. Leading separators are removed so that the path stays relative to the root.
                // 3. The local service root is prepended.

                string mappedPath =
                    Path.Combine(
                        serviceRoot,
                        userFileSystemPath.Replace('/', Path.DirectorySeparatorChar)
                            .TrimStart(Path.DirectorySeparatorChar));

                result = mappedPath;
                return result;
            }
            catch
            {
            }

            result = null;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReverseMapPath(string remoteStorageUri)
        {
            // The guard returns null when the URI is not strictly longer than the root, so the
            // root itself maps to null. It also returns null when the URI does not start with the
            // root, compared ordinally and ignoring case. Unless the root ends in a separator, a
            // separator must follow the root, so "C:\svc2\x" is rejected for root "C:\svc".
            string result;
            try
            {

                // Reverse mapping rules:

                // 1. Remove local service root.
                // 2. Convert DirectorySeparatorChar to '/'.

                if (remoteStorageUri.Length <= serviceRoot.Length
                    || !remoteStorageUri.StartsWith(serviceRoot,
                        StringComparison.OrdinalIgnoreCase)
                    || (!serviceRoot.EndsWith(Path.DirectorySeparatorChar.ToString())
                        && remoteStorageUri[serviceRoot.Length] != Path.DirectorySeparatorChar)) return null;

                // Example: root "C:\svc" and "C:\svc\docs\a.txt" give "\docs\a.txt", then
                // "/docs/a.txt". With root "C:\svc\" the result has no leading '/'.
                string mappedPath =
                    remoteStorageUri
                        .Substring(serviceRoot.Length)
                        .Replace(Path.DirectorySeparatorChar, '/');

                result = mappedPath;
                return result;
            }
            catch
            {
            }

            result = null;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<FileSystemItemMetadataExt> ReverseMapItemAsync(string remoteStorageUri)
        {
            
                return await Task.Run(
                    () =>
                    {
                        // The relative path only decides whether the URI lies under the root; all
                        // metadata below is built from the absolute URI.
                        var relativePath = ReverseMapPath(remoteStorageUri);
                        if (relativePath == null) return null;

                        FileSystemItemMetadataExt remoteStorageItemMetadata;

                        var fsi = new FileInfo(remoteStorageUri);
                        // FileInfo.Exists is true only for existing files, so directories fall
                        // through to the else branch.
                        if (fsi.Exists)
                        {
                            remoteStorageItemMetadata = new FileSystemItemMetadataExt
                            {
                                FileSystemItem = (fsi.Attributes.HasFlag(
                                    FileAttributes.Directory)) ? FileSystemItem.CreateDirectory(remoteStorageUri)
                                        : FileSystemItem.CreateFile(remoteStorageUri)
                            };
                        }
                        else
                        {
                            // Appending a backslash and calling Directory.Exists identifies a
                            // directory that FileInfo did not report.
                            if (!remoteStorageUri.EndsWith(@"\")
                                && Directory.Exists(remoteStorageUri + @"\"))
                            {
                                remoteStorageItemMetadata = new FileSystemItemMetadataExt
                                {
                                    FileSystemItem = FileSystemItem.CreateDirectory(remoteStorageUri)
                                };
                            }
                            else
                            {
                                // Anything that is neither an existing file nor a detected
                                // directory gets file metadata with zero size, the Archive
                                // attribute, fixed timestamps and the last path segment as its
                                // name.
                                remoteStorageItemMetadata = new FileSystemItemMetadataExt
                                {
                                    FileSystemItem = FileSystemItem.CreateFile(remoteStorageUri),

                                    BasicInfoWrapper = new FileSystemBasicInfoWrapper(
                                        new FileSystemBasicInfoSample(
                                            fileSize: 0,
                                            attributes: FileAttributes.Archive,
                                            creationTime: new DateTime(
                                                2011, 1, 1, 0, 0, 0,
                                                DateTimeKind.Unspecified),
                                            lastAccessTime: new DateTime(
                                                2011, 1, 1, 0, 0, 0,
                                                DateTimeKind.Unspecified))),

                                    StandardInfoWrapper = new FileSystemStandardInfoWrapper(
                                        new FileSystemStandardInfoSample(
                                            isDirectory: false,
                                            creationTime: new DateTime(
                                                2011, 1, 1, 0, 0, 0,
                                                DateTimeKind.Local),
                                            lastAccessTime: new DateTime(
                                                2011, 1, 7, 0, 0, 0,
                                                DateTimeKind.Local),
                                            lastWriteTime: new DateTime(
                                                2011, 1, 7, 0, 0, 0,
                                                DateTimeKind.Local))),

                                    NameInfoName = Path.GetFileName(remoteStorageUri)
                                };
                            }
                        }

                        return remoteStorageItemMetadata;
                    });
            
        }

        /// <summary>
        /// Below the OS version in the OperatingSystemVersions constant, the input is returned
        /// unchanged. Otherwise it is combined with localRoot and every double quote is doubled.
        /// Unlike MapPath, leading separators are not trimmed, so "/docs" becomes rooted and
        /// Path.Combine drops localRoot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbsoluteUri(string relativePath)
        {
            if (!Environment.OSVersion.IsAtLeast(OperatingSystemVersions.Windows10Version1709))
            {
                return relativePath;
            }

            return Path.Combine(localRoot,
                    relativePath.Replace('/', Path.DirectorySeparatorChar))
                .Replace("\"", "\"\"");
        }

        /// <summary>
        /// This is a plain cast: a null argument returns null, and an object of another type throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileSystemItemMetadataExt GetUserFileSystemItemMetadata(object remoteStorageItem)
        {
            return (FileSystemItemMetadataExt)remoteStorageItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<bool> IsModifiedAsync(
            string userFileSystemPath,
            FileSystemItemMetadataExt remoteStorageItemMetadata,
            ILogger logger)
        {
            
                return await Task.Run(() =>
                {
                    // Null metadata throws inside the task, so the returned task faults.
                    FileSystemItem remoteStorageItem = remoteStorageItemMetadata.FileSystemItem;

                    // A type mismatch between stored item and user path reports "modified".
                    if (remoteStorageItem.IsDirectory != Directory.Exists(userFileSystemPath)) return true;
                    // Every directory is reported modified, so only files ever reach the content
                    // comparison.
                    if (remoteStorageItem.IsDirectory) return true;

                    return IsModified(remoteStorageItem.FullName, userFileSystemPath);
                });
           
        }

        /// <returns><c>false</c> if files are found to be unchanged, or <c>true</c> otherwise
        /// (i.e., on error or file modification).</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsModified(string filePath1, string filePath2)
        {
            // Any exception is caught, including the FileNotFoundException that Length throws for
            // a missing file, and the method falls through to return true.
            try
            {
                var fi1 = new FileInfo(filePath1);
                var fi2 = new FileInfo(filePath2);

                // Example: equal lengths and equal write times, but only one file has Offline set,
                // gives true.
                return (fi1.Length != fi2.Length
                    || fi1.LastWriteTime != fi2.LastWriteTime
                    || fi1.Attributes.HasFlag(FileAttributes.Offline)
                        != fi2.Attributes.HasFlag(FileAttributes.Offline));
            }
            catch
            {
                // Unspecified/insufficient privileges or other unspecified reasons!
                // By default, assume that the file has been modified.
            }

            return true;
        }
    }
}
