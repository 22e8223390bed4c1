using System;

namespace VirtualFile
{
    public static class OperatingSystemExtensions
    {
        /// <summary>
        /// On Windows, true from the given build on. Elsewhere the Cloud Filter stand-in serves the API, so true.
        /// </summary>
        public static bool IsAtLeast(this OperatingSystem os, OperatingSystemVersions version)
        {
            if (os.Platform != PlatformID.Win32NT)
                return true;
            return os.Version.Major > 10 || (os.Version.Major == 10 && os.Version.Build >= (int)version);
        }
    }
}
