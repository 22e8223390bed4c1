namespace SuperBrowserShared.Util
{
    /// <summary>
    /// Platforms the client tells apart; UNKNOWN covers any other.
    /// </summary>
    public enum PlatformEnum
    {
        WINDOWS,
        ANDROID,
        UNKNOWN
    }
}
