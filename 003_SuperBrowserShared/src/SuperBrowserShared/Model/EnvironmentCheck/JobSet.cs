using SuperBrowserShared.Config;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    /// <summary>
    /// The environment check's settings (settings.cfg).
    /// </summary>
    public static class JobSet
    {
        /// <summary>Whether the check counts the client's own CPU and memory use (on unless turned off).</summary>
        public static bool IsShowClientUsage()
        {
            return Settings.GetValue("SHOW_CLIENT_USAGE", true);
        }
    }
}
