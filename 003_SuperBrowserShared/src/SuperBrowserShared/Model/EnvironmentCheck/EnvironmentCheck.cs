namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public static class EnvironmentCheck
    {
        /// <summary>
        /// A channel host name "CHANNEL-DISKNO" split into { channel, disk number } ("" for a missing part).
        /// </summary>
        public static string[] ParseChannelFromHostName(string hostName)
        {
            string[] parts = hostName.Split(new[] { '-' }, 2);
            return new[] { parts[0], parts.Length > 1 ? parts[1] : "" };
        }
    }
}
