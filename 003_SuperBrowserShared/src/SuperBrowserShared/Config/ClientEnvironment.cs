namespace SuperBrowserShared.Config
{
    /// <summary>
    /// The server environment the client runs against.
    /// </summary>
    public enum ClientEnvironment
    {
        RELEASE,
        PreRELEASE,
        IT,
        UT,
        ST,
        DEV,
        LOCAL
    }
}
