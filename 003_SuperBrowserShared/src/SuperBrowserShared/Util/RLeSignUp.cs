using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace SuperBrowserShared.Util
{
    /// <summary>
    /// Trusts the client's local certificate authority: the certificates in Cert/ beside the exe go into
    /// the user's root store.
    /// </summary>
    public class RLeSignUp
    {
        public static RLeSignUp CreateServer() { return new RLeSignUp(); }

        /// <summary>True when at least one certificate was found and added.</summary>
        public bool DoLocalCertificatAuthentAddCert()
        {
            string dir = Path.Combine(BaseConfig.AppPath, "Cert");
            if (!Directory.Exists(dir))
                return false;
            int count = 0;
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (string file in Directory.GetFiles(dir))
                {
                    if (!file.EndsWith(".crt") && !file.EndsWith(".cer"))
                        continue;
                    store.Add(new X509Certificate2(file));
                    count++;
                }
            }
            return count > 0;
        }
    }
}
