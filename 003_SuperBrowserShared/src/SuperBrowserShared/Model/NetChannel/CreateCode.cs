using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace SuperBrowserShared.Model.NetChannel
{
    public static class CreateCode
    {
        /// <summary>
        /// Writes a new 2048-bit RSA private key to path (PKCS#1 PEM).
        /// </summary>
        public static void CreateSSLCodeAsim(string path)
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var p = rsa.ExportParameters(true);
                var der = Der(0x30, new[] { new byte[] { 0 }, p.Modulus, p.Exponent, p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ }
                    .Select(i => Der(0x02, (i[0] & 0x80) != 0 ? new byte[] { 0 }.Concat(i).ToArray() : i)).SelectMany(b => b).ToArray());
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, "-----BEGIN RSA PRIVATE KEY-----\n" + Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks) + "\n-----END RSA PRIVATE KEY-----\n");
            }
        }

        private static byte[] Der(byte tag, byte[] content)
        {
            var length = content.Length < 128 ? new[] { (byte)content.Length }
                : content.Length < 256 ? new byte[] { 0x81, (byte)content.Length }
                : new byte[] { 0x82, (byte)(content.Length >> 8), (byte)content.Length };
            return new[] { tag }.Concat(length).Concat(content).ToArray();
        }
    }
}
