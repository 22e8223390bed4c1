namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// What a server call traced with WriteServerLine changed: the item's properties or its content.
    /// </summary>
    public enum ApiLevelTags
    {
        AffectedMetadata,
        AffectedContent
    }
}
