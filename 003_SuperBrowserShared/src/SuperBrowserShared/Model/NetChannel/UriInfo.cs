/*
 * Holds an address as scheme, credentials, host, port and query, with public fields and matching
 * properties over the same storage; GetAddlNetModel turns one into a NetModel.
 */
namespace SuperBrowserShared.Model.NetChannel
{
    public class UriInfo : System.ICloneable
    {
        public string scheme;
        public string userName;
        public string password;
        public string ip;
        public int port;
        public string query;

        public string Scheme { get => scheme; set => scheme = value; }
        public string Username { get => userName; set => userName = value; }
        public string Password { get => password; set => password = value; }
        public string Ip { get => ip; set => ip = value; }
        public int Port { get => port; set => port = value; }
        public string Address { get => ip; set => ip = value; }
        public string joinIp => ip + ":" + port;

        public UriInfo()
        {
        }

        /// <summary>
        /// A host, host:port or URL and a port; a port that doesn't parse (and none in the text) gives defaultPort.
        /// </summary>
        public UriInfo(string address, string port, int defaultPort = 0)
        {
            var u = address.Contains("://") ? new System.Uri(address) : new System.Uri("tcp://" + address);
            scheme = address.Contains("://") ? u.Scheme : null;
            ip = u.Host;
            this.port = int.TryParse(port, out int p) && p > 0 ? p : u.Port > 0 ? u.Port : defaultPort;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Parses scheme://user:password@ip:port; the second text is used when the first is empty.
        /// </summary>
        public static UriInfo GetUriInfo(string uri, string fallback)
        {
            var uriText = string.IsNullOrEmpty(uri) ? fallback : uri;
            if (string.IsNullOrEmpty(uriText))
            {
                return null;
            }
            var u = new System.Uri(uriText);
            // Splitting at the first colon only keeps colons inside the password; e.g. user info
            // a:b%3Ac gives user a and password b:c, and empty user info gives null for both.
            var auth = u.UserInfo.Split(new[] { ':' }, 2);
            return new UriInfo
            {
                scheme = u.Scheme,
                userName = auth[0].Length == 0 ? null : System.Uri.UnescapeDataString(auth[0]),
                password = auth.Length > 1 ? System.Uri.UnescapeDataString(auth[1]) : null,
                ip = u.Host,
                port = u.Port,
                query = u.Query.TrimStart('?'),
            };
        }

        public NetModel GetAddlNetModel()
        {
            return new NetModel { Scheme = scheme, Ip = ip, Port = port, Username = userName, Password = password };
        }
    }
}
