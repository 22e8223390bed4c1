namespace VirtualFile.Interface.File
{
    public interface IFile : IFileSystemItem
    {
        /// <summary>
        /// True when the local copy matches the remote one.
        /// </summary>
        bool IsSynced();

        LockMode LockModifier { get; }
    }
}
