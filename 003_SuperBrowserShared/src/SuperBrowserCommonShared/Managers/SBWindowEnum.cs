namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// Sent by its member name in a message's "window" field, so renaming a member changes what
    /// receivers see.
    /// </summary>
    public enum SBWindowEnum
    {
        MAIN,
        LOGIN,
        TOOLS_LOGIN,
        INFO_NOTIFY_CLIENT
    }
}
