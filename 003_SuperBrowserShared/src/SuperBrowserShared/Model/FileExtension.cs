using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class FileExtension
    {
        public static readonly string FILE_PREFIX = Path.DirectorySeparatorChar.ToString();
    }
}
