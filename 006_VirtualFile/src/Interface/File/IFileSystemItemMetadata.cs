using System;
using System.IO;

namespace VirtualFile.Interface.File
{
    public interface IFileSystemItemMetadata
    {
        string Name { get; set; }

        FileAttributes Attributes { get; set; }

        DateTime CreationTime { get; set; }

        DateTime LastAccessTime { get; set; }

        DateTime LastWriteTime { get; set; }

        long FileSize { get; set; }

        /// <summary>
        /// The placeholder's identity on the remote side.
        /// </summary>
        byte[] FileIdentity { get; set; }

        byte[] CustomData { get; set; }

        /// <summary>
        /// Update sequence number of the remote item.
        /// </summary>
        uint Usn { get; set; }
    }
}
