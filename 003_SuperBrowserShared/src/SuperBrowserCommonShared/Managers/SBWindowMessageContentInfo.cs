namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// Key names shared as text; both ends must use exactly the same string.
    /// </summary>
    public static class SBWindowMessageContentInfo
    {
        public const string INFO_ACTION_CALLBACK = "actionCallback";
        public const string INFO_KICK_OUT_DATA = "kickOutData";
        public const string INFO_MESSAGE_KEY_WINDOW_SCREEN_ENH_MSG = "windowScreenEndMsg";
    }
}
