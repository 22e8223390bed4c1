using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class DataTypeUtils
    {
        public static long CountMBFloor(float bytes)
        {
            return (long)Math.Floor(bytes / (1024 * 1024));
        }
    }
}
