using System;

namespace VirtualFile.Interface.File
{
    public interface IFolderMetadata : IFileSystemItemMetadata
    {
        string ETag { get; set; }

        /// <summary>
        /// CreationTime as an offset time, null when not known.
        /// </summary>
        DateTimeOffset? CreatedTime { get; }

        /// <summary>
        /// LastWriteTime as an offset time, null when not known.
        /// </summary>
        DateTimeOffset? ModifyTime { get; }

        /// <summary>
        /// LastAccessTime and LastWriteTime as offset times, null when not known.
        /// </summary>
        new DateTimeOffset? LastAccessTime { get; }

        new DateTimeOffset? LastWriteTime { get; }
    }
}
