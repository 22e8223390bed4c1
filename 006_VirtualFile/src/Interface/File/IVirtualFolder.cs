namespace VirtualFile.Interface.File
{
    /// <summary>
    /// A folder whose children are listed from the remote storage on demand.
    /// </summary>
    public interface IVirtualFolder : IFolder
    {
    }
}
