namespace VirtualFile
{
    /// <summary>
    /// The operation an engine filter is asked about.
    /// </summary>
    public enum OperationType
    {
        Create,
        Update,
        Delete,
        Move,
        Lock,
        Unlock,
        Open,
        Close,
        Read,
        List
    }
}
