/*
 * Lazily decrypts an embedded resource of j8hgmZJ7n into the shared array VvPxdPh3O, and fills
 * lodECQQVs from j8hgmZJ7n, each only while its array is still empty. It then reads four bytes at
 * offset a from the decrypted data as an int index and reports whether lodECQQVs holds 128 at that
 * index.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace vJiGl01UUJfXfNWas3 {
    internal partial class DyyVDbaRvM1YfIq9il {
        /// <summary>
        /// Returns false rather than throwing when a or the derived index is out of range.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DyyVDbaRvM1YfIq9il.AXBrnIFfMAfABnJrF9(typeof(DyyVDbaRvM1YfIq9il.AXBrnIFfMAfABnJrF9.z0oyxsqySXMDuI4ZyY<object>[]))]
        internal static bool mCC9ZT9yx(int a) {
            // Empty means not yet decrypted, so later calls skip this block and reuse the stored
            // bytes.
            if (((Array)VvPxdPh3O).Length == 0) {
                BinaryReader reader = new BinaryReader((Stream)vDQ58uUF4ZTj0hXdSK(j8hgmZJ7n, "Da14VX6ewXk6vBn1sS.sQFAPaVfLtqi5cD814"));
                VUjI6cNW2iYBSwZCfc(e8I9P7FJyrVGnEBnSi(reader), 0L);
                jpgyc3aTWibQ9ZJXvQ(true);
                // The full stream length is read as the ciphertext size.
                int length = (int)fIMwqwc6sQqc6KJgL2(e8I9P7FJyrVGnEBnSi(reader));
                byte[] encrypted = (byte[])bGrTI0nijZOI1ZFTPa(reader, length);

                byte[] key = new byte[32];
                byte[] iv = new byte[16];

                byte[] token = (byte[])RwVhqD3kFu9CbBSiPg(PLp1pQB4rtdf743ciX(j8hgmZJ7n));
                if (token != null && token.Length > 0) {
                    for (int i = 0; i < 8; i++) {
                        // Token bytes fill only the odd IV slots, so token[0] goes to iv[1] and
                        // token[7] to iv[15]; even slots stay zero.
                        iv[2 * i + 1] = token[i];
                    }
                }

                SymmetricAlgorithm algorithm = (SymmetricAlgorithm)BKHTvKXrpL8s4NaRNS();
                dsqujaYVv4EEM0EfON(algorithm, CipherMode.CBC);
                ICryptoTransform transform = (ICryptoTransform)zHP7rWEjfTCPtMuafK(algorithm, key, iv);

                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                LZZ2NRJSRc9sIIVQCV(cryptoStream, encrypted, 0, encrypted.Length);
                tWRd4stcMV7ED6cN74(cryptoStream);
                // Stores the decrypted bytes, so the Length check above skips this block from now
                // on.
                VvPxdPh3O = iX1cpcAHfKMo7bsr68(output);
                toM56b6jTpv9WiMU6U(output);
                toM56b6jTpv9WiMU6U(cryptoStream);
                mkpJT6DttSQLKG90df(reader);
            }

            if (((Array)lodECQQVs).Length == 0) {
                lodECQQVs = opY7hcOLjvNvywsa6y(wGvgwHIKUIId30NdSm(j8hgmZJ7n).ToString());
            }

            // Stays 0 if a + 3 falls outside the data, because that exception is swallowed.
            int index = 0;
            try {
                byte[] data = (byte[])VvPxdPh3O;
                byte[] bytes = new byte[4];
                bytes[0] = data[a];
                bytes[1] = data[a + 1];
                bytes[2] = data[a + 2];
                bytes[3] = data[a + 3];
                index = CFi4BWunigCGaHFIcC(bytes, 0);
            } catch {
            }

            try {
                // An index outside lodECQQVs throws here and ends in false.
                if (((byte[])lodECQQVs)[index] == 128) {
                    return true;
                }
            } catch {
            }
            return false;
        }
    }
}
