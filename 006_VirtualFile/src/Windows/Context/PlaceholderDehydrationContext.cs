namespace VirtualFile.Windows.Context
{
    /// <summary>
    /// Keeps the path being dehydrated as an open request and its local file open while it is.
    /// </summary>
    internal class PlaceholderDehydrationContext : ResultContext
    {
    }
}
