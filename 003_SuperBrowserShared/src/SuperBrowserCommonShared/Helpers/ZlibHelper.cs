using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// zlib 压缩文本：UTF-8 压缩后转 Base64，解压反之（解压时忽略 AES 零填充留下的 \0）
    /// </summary>
    public static class ZlibHelper
    {
        public static string compress(string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            using (var ms = new MemoryStream())
            {
                using (var zs = new DeflaterOutputStream(ms, new Deflater(Deflater.DEFAULT_COMPRESSION)))
                {
                    // Disposing zs writes the final compressed block; IsStreamOwner false keeps ms
                    // open afterwards.
                    zs.IsStreamOwner = false;
                    zs.Write(bytes, 0, bytes.Length);
                }
                // Read only after zs is disposed, so the output is complete zlib data.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static string decompress(string data)
        {
            // Trailing \0 characters are trimmed because Base64 decoding would reject them.
            using (var zs = new InflaterInputStream(new MemoryStream(Convert.FromBase64String(data.TrimEnd('\0')))))
            using (var reader = new StreamReader(zs, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
