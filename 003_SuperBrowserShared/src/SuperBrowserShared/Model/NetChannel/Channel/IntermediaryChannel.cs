/*
 * Defines a root network channel that holds an upstream endpoint (scheme, IP, port, credentials),
 * local listener settings and a proxy server instance, and can look up a certificate by thumbprint
 * in a machine certificate store.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Renci.SshNet;
using Renci.SshNet.Common;
using Titanium.Web.Proxy.EventArguments;
using Titanium.Web.Proxy;


namespace SuperBrowserShared.Model.NetChannel.Channel
{
    public class IntermediaryChannel : NetChannelBase
    {
        private ProxyServer proxyServer;

        /// <summary>
        /// Assigned once by the static constructor below and readonly afterwards, so every log
        /// entry uses the same value.
        /// </summary>
        public static readonly String TAG;

        private readonly String scheme;

        private readonly String ip;

        private readonly int port;

        private readonly String userName;

        private readonly String password;

        private String LocalHost { get; set; }

        private int LocalPort { get; set; }

        private String LocalProxyUser { get; set; }

        private String LocalProxyPass { get; set; }

        static IntermediaryChannel()
        {
            TAG = "IntermediaryChannel";
        }


        /// <summary>
        /// Overrides the base class's virtual property; this channel always reports true.
        /// </summary>
        public override Boolean IsRoot
        {
            get { return true; }
        }

        private Boolean HasCertificate(ProxyServer proxyServer)
        {
            return true;
        }
        
        /// <summary>
        /// Opens the LocalMachine store with OpenExistingOnly, so a missing store throws rather
        /// than being created. Matching by thumbprint with validOnly false also returns expired or
        /// untrusted certificates. It returns the first match, or null when there is none, and the
        /// finally block closes the store on both paths.
        /// </summary>
        private X509Certificate2 FindAndCheckCertificates(StoreName storeName, String thumbprint)
        {
            var x509Store = new X509Store(storeName, StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.OpenExistingOnly);
            try
            {
                var certs = x509Store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                if (certs.Count == 0)
                {
                    return null;
                }
                return certs[0];
            }
            finally
            {
                x509Store.Close();
            }
        }

        private void RemoveCertificates(StoreName storeName, String thumbprint)
        {
        }

        public override NetModel Start(String scheme = null, String ip = null, int port = 0, string userName = null, string password = null,String baseProxyType = null,bool startSshServer = false)
        {
            return null;
        }

        public override void Stop()
        {
        }

        private void ExceptionFunc(Exception e)
        {
        }

        /// <summary>
        /// Returns true for every session and every username and password.
        /// </summary>
        private async Task<bool> OnAuthorization(SessionEventArgsBase session,String username,String password)
        {
            return true;
        }
    }
}
