namespace VirtualFile.Interface.File
{
    public interface IFileSystemItem
    {
        string FullPath { get; }

        /// <summary>
        /// The same path as FullPath (the files call it by both names).
        /// </summary>
        string Fullname { get; }

        IFileSystemItemMetadata Meta { get; }

        byte[] FileSystemItemId { get; }
    }
}
