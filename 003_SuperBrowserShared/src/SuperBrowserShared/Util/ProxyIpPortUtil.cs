using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared.Util
{
    public static class ProxyIpPortUtil
    {
        public class PortProcess
        {
            public string name { get; set; }

            public int pid { get; set; }
        }

        public class PortBindStatus
        {
            public bool isUse { get; set; }

            /// <summary>The program holding the port; the TCP tables give no owner here, so name "" and pid 0.</summary>
            public PortProcess info { get; set; }
        }

        /// <summary>Whether a local TCP connection or listener holds the port; null when the port is not a number.</summary>
        public static PortBindStatus CheckLocalPortBind(string port)
        {
            return int.TryParse(port, out int number) ? new PortBindStatus { isUse = NetworkHelpers.CheckPortUse(number), info = new PortProcess { name = "" } } : null;
        }
    }
}
