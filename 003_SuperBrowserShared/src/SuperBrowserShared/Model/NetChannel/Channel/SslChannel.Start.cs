using System;
using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserShared.Model.NetChannel.Channel {
    /// <summary>
    /// The rest of SslChannel: its settings from the proxy and the gateway config, and the AES that
    /// wraps the certificate data.
    /// </summary>
    public partial class SslChannel {
        /// <summary>
        /// caddy serves TLS on the proxy's ssl_port with its ssl_cert_data and hands the traffic to
        /// the gateway's forwarded port on this machine.
        /// </summary>
        public SslChannel(ProxyInfo proxyInfo, LocalGatewayConfig localGatewayConfig) {
            this.mScheme = "https";
            this.mSslIp = proxyInfo.Ip;
            this.mUserName = proxyInfo.Username;
            this.mPassword = proxyInfo.Password;
            this.mSslPort = proxyInfo.SslPortInt;
            this.mCertData = proxyInfo.SslCertData ?? defaultCertData;
            this.mlocalGatewayConfig = localGatewayConfig;
            this.mIp = IPTools.GetLocalIPV4Address();
            this.mPort = localGatewayConfig.GetForwardedPort();
        }

        /// <summary>
        /// AES-256-CBC (PKCS7) with the channel's key and IV, as base64.
        /// </summary>
        private static string EncryptAES(string data) {
            using (var aes = Aes.Create()) {
                aes.Key = key;
                aes.IV = iv;
                var bytes = Encoding.UTF8.GetBytes(data);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
