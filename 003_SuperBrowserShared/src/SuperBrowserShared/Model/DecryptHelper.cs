/*
 * Leaves text unchanged; null in gives null out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class DecryptHelper
    {
        // 不加密，原样返回
        public static string EncryptionStringByAES(string text)
        {
            return text;
        }
    }
}
