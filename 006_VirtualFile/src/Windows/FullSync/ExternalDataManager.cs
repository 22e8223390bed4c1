namespace VirtualFile.Windows.FullSync
{
    /// <summary>
    /// Data kept beside the items of one sync root; named by Engine.ExternalDataManager, whose
    /// callers (the remote's lock classes) are not in the build yet.
    /// </summary>
    public class ExternalDataManager
    {
    }
}
