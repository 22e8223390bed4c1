using System;
using System.Text;

namespace SuperBrowserShared.Util
{
    public static class Base64
    {
        public static string Base64Encode(string text)
        {
            // A null text is encoded as empty text rather than throwing; "hi" gives "aGk=".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }
    }
}
