using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Interface texts by code. The texts are hidden strings (TextKeyValue): the code is given back.
    /// </summary>
    public class LanguageDaoImpl
    {
        private static readonly LanguageDaoImpl sInstance = new LanguageDaoImpl();

        public static LanguageDaoImpl Init()
        {
            return sInstance;
        }

        public string GetSingleStringByCode(string code)
        {
            return code;
        }
    }
}
