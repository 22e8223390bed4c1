namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// Why a server resource is read into metadata: Search, a folder's listing.
    /// </summary>
    public enum UpdateResourceType
    {
        Search
    }
}
