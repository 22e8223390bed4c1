using System;
using System.IO;

namespace VirtualFile.Windows.Placeholder
{
    /// <summary>
    /// A placeholder to be created: where, and with which metadata and properties.
    /// </summary>
    public interface IPlaceholderFile
    {
        string RelativePath { get; }

        DateTime CreationTime { get; }

        DateTime LastAccessTime { get; }

        DateTime LastWriteTime { get; }

        FileAttributes FileAttributes { get; }

        long FileSize { get; }

        byte[] ItemId { get; }

        object this[string propertyName] { get; set; }
    }
}
