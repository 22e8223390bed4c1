using System.Text;
using SuperBrowserCommonShared;

namespace SuperBrowserShared
{
    public static class UgAssembly
    {
        /// <summary>
        /// Encoding of the program's texts.
        /// </summary>
        public static Encoding Encoding => Encoding.UTF8;

        /// <summary>
        /// Hidden string: the table that decodes these byte arrays is not recovered, so no text is
        /// returned.
        /// </summary>
        public static string Base64Decoder(byte[] data)
        {
            return null;
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetTimeStampByMilliseconds()
        {
            return SuperBrowserCommonShared.Util.GetTimeStamp();
        }
    }
}
