namespace VirtualFile.Interface.File
{
    /// <summary>
    /// Has no members of its own. Only the type separates folders from other items.
    /// </summary>
    public interface IFolder : IFileSystemItem
    {
    }
}
