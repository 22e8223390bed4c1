namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The parts of a proxy URI held as public fields. The port defaults to 0 when not set.
    /// </summary>
    public class UriInfo
    {
        public string scheme;
        public string userName;
        public string password;
        public string ip;
        public int port;
        public string query;
    }
}
