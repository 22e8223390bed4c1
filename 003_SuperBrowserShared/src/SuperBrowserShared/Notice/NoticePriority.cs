namespace SuperBrowserShared.Notice
{
    /// <summary>
    /// Only one priority level is defined.
    /// </summary>
    public enum NoticePriority
    {
        PriorityNomal
    }
}
