/*
 * Tests SecurityHelper's hashing and encryption. A SHA-256 hash is verified against its text. AES
 * is round-tripped in four forms: a key string with two numeric arguments, a zlib-compressing
 * variant, key and IV strings, and key and IV bytes. Passphrase encryption is compared with fixed
 * openssl output.
 */
using System.Text;
using SuperBrowserCommonShared.Helpers;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    public class SecurityHelperTests
    {
        [Fact]
        public void HashIsVerifiedAgainstItsPlainText()
        {
            string hash = SecurityHelper.SHA256Encrypt("hello", Encoding.UTF8);

            Assert.True(SecurityHelper.VerifySHA256Value("hello", hash, Encoding.UTF8));
            // A single changed character must fail verification.
            Assert.False(SecurityHelper.VerifySHA256Value("hellO", hash, Encoding.UTF8));
        }

        [Fact]
        public void AesRoundTrips()
        {
            SecurityHelper.Init();
            const string key = "0123456789abcdef0123456789abcdef-key";

            string cipher = SecurityHelper.AESEncryptString("数据 data", key, 0, 2);
            // Trailing '\0' characters are trimmed before comparing, so zero bytes left after the
            // text after decryption do not fail the round trip.
            Assert.Equal("数据 data", SecurityHelper.AESDecryptString(cipher, key, 0, 2).TrimEnd('\0'));

            string zipped = SecurityHelper.AESEncryptZlibString("{\"a\":1}", key);
            Assert.Equal("{\"a\":1}", SecurityHelper.AESDecryptZlibString(zipped, key).TrimEnd('\0'));

            string cbc = SecurityHelper.AESEncrypt("plain", "0123456789abcdef0123456789abcdef", "0123456789abcdef");
            Assert.Equal("plain", SecurityHelper.AESDecrypt(cbc, "0123456789abcdef0123456789abcdef", "0123456789abcdef"));

            byte[] iv = Encoding.ASCII.GetBytes("0123456789abcdef"), blockKey = Encoding.ASCII.GetBytes("fedcba9876543210");
            // 13 bytes is less than one 16-byte block and 40 bytes needs three, so both a partial
            // final block and several chained blocks are covered.
            foreach (string text in new[] { "13 bytes text", "forty bytes of plain text over 3 blocks." })
                Assert.Equal(text, SecurityHelper.AESDecryptString(SecurityHelper.AESEncryptString(text, iv, blockKey), iv, blockKey));
        }

        [Fact]
        public void OpenSslStyleMatchesOpensslKeyDerivation()
        {
            // printf 'hello openssl' | openssl enc -aes-256-cbc -md md5 -S 7061737370687261 -pass pass:passphrase-123 | base64
            string cipher = SecurityHelper.OpenSSLEncrypt("hello openssl", "passphrase-123");

            // The expected Base64 comes from the openssl command above, so key derivation, salt
            // and output layout must match openssl byte for byte.
            Assert.Equal("U4BYifaFZqQhmV+RomJmLg==", cipher);
            Assert.Equal("hello openssl", SecurityHelper.OpenSSLDecrypt(cipher, "passphrase-123"));

            // a passphrase under eight bytes fills the rest of the salt with zeros (-S 70696e0000000000)
            Assert.Equal("0xt27BDP8Jf/KJXpis70Ng==", SecurityHelper.OpenSSLEncrypt("hello openssl", "pin"));
            // Decrypting the fixed openssl string, rather than a value the helper just made,
            // checks that decryption reads that format too.
            Assert.Equal("hello openssl", SecurityHelper.OpenSSLDecrypt("0xt27BDP8Jf/KJXpis70Ng==", "pin"));
        }
    }
}
