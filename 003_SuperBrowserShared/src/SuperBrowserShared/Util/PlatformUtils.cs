using System;

namespace SuperBrowserShared.Util
{
    public static class PlatformUtils
    {
        /// <summary>The system the client runs on (this desktop client knows Windows only).</summary>
        public static PlatformEnum GetRuningPlatform()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT ? PlatformEnum.WINDOWS : PlatformEnum.UNKNOWN;
        }
    }
}
