namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// Sent by member name, both as the IPC action and in "action"; renaming a member changes the
    /// wire value.
    /// </summary>
    public enum SBWindowMessageAction
    {
        LOGIN_SCREEN_END,
        KICK_OUT_LOGIN,
        INFO_NOTIFY_REQUEST
    }
}
