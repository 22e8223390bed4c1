namespace VirtualFile.Interface.File
{
    public interface IFileMetadata : IFolderMetadata
    {
        /// <summary>
        /// Only files add a length. Folders share the rest through IFolderMetadata.
        /// </summary>
        long Length { get; set; }
    }
}
