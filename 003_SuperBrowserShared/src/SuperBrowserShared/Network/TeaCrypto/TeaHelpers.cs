using System;
using System.Text;

namespace SuperBrowserShared.Network.TeaCrypto
{
    /// <summary>
    /// Corrected block TEA (XXTEA) over UTF-8 text with a 16-byte key taken from the key text; the
    /// text length rides in the last word. Ciphertext travels as Base64.
    /// </summary>
    public static class TeaHelpers
    {
        private const uint Delta = 0x9E3779B9;

        public static string blockTEAEncryptAndEncode(string text, string key)
        {
            // Base64 of all encrypted words, the length word included.
            return Convert.ToBase64String(ToBytes(Encrypt(ToUInts(Encoding.UTF8.GetBytes(text), true), Key(key)), false));
        }

        public static string blockTEADecrypt(string text, string key)
        {
            // After decryption the bytes are cut back to the length held in the last word.
            return Encoding.UTF8.GetString(ToBytes(Decrypt(ToUInts(Convert.FromBase64String(text), false), Key(key)), true));
        }

        private static uint[] Key(string key)
        {
            // Key text past 16 UTF-8 bytes is ignored and shorter text is zero-padded: "abc" fills
            // 3 bytes and leaves 13 zeros.
            byte[] bytes = new byte[16];
            byte[] text = Encoding.UTF8.GetBytes(key);
            Array.Copy(text, bytes, Math.Min(16, text.Length));
            return ToUInts(bytes, false);
        }

        private static uint[] ToUInts(byte[] data, bool withLength)
        {
            // Little-endian packing: byte i goes to word i/4 at bit 8*(i%4), so 5 bytes make 2
            // words, plus one more when withLength is set.
            int n = (data.Length + 3) / 4;
            uint[] v = new uint[withLength ? n + 1 : n];
            for (int i = 0; i < data.Length; i++)
                v[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
            if (withLength)
                v[n] = (uint)data.Length;
            return v;
        }

        private static byte[] ToBytes(uint[] v, bool withLength)
        {
            // A length word cast to int can come out negative, and one past the words' capacity
            // cannot be real; both raise FormatException.
            int length = withLength ? (int)v[v.Length - 1] : v.Length << 2;
            if (length < 0 || length > v.Length << 2)
                throw new FormatException("bad TEA text");
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
                bytes[i] = (byte)(v[i >> 2] >> ((i & 3) << 3));
            return bytes;
        }

        private static uint Mx(uint sum, uint y, uint z, int p, uint e, uint[] k)
        {
            return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
        }

        private static uint[] Encrypt(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            // Fewer than two words are returned unchanged.
            if (n < 1)
                return v;
            uint z = v[n], y, sum = 0;
            // Rounds are 6 + 52/(n+1) for n+1 words: 2 words give 32 rounds, 14 words give 9.
            for (int q = 6 + 52 / (n + 1); q > 0; q--)
            {
                sum += Delta;
                // e and the low bits of p pick which key word mixes into each step.
                uint e = sum >> 2 & 3;
                int p;
                for (p = 0; p < n; p++)
                {
                    y = v[p + 1];
                    // Each word mixes with its freshly updated left neighbour z and the next word
                    // y; the last word wraps round to v[0].
                    z = v[p] += Mx(sum, y, z, p, e, k);
                }
                y = v[0];
                z = v[n] += Mx(sum, y, z, p, e, k);
            }
            return v;
        }

        private static uint[] Decrypt(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            if (n < 1)
                return v;
            // Decrypt starts from the sum after all rounds and walks back. The uint product wraps
            // modulo 2^32 just as Encrypt's repeated additions do, so sum reaches exactly 0 after
            // the same number of rounds.
            uint z, y = v[0], sum = (uint)(6 + 52 / (n + 1)) * Delta;
            while (sum != 0)
            {
                uint e = sum >> 2 & 3;
                int p;
                for (p = n; p > 0; p--)
                {
                    z = v[p - 1];
                    y = v[p] -= Mx(sum, y, z, p, e, k);
                }
                z = v[n];
                y = v[0] -= Mx(sum, y, z, p, e, k);
                sum -= Delta;
            }
            return v;
        }
    }
}
