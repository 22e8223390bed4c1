namespace VirtualFile
{
    /// <summary>
    /// Folder and Directory are the same kind under the two names the files use.
    /// </summary>
    public enum FileSystemItemType
    {
        Unknow = 0,
        File = 1,
        Folder = 2,
        Directory = Folder,
        SymbolicLinkFile = 3
    }
}
