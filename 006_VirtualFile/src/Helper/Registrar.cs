/*
 * Thin layer over the native registration calls, plus an OS check that reads the Windows build
 * number from the registry.
 */
using Microsoft.Win32;
using VirtualFile.Exceptions;
using System;

namespace VirtualFile.Helper
{
    public static class Registrar
    {
        public static void RegisterAsync(string syncRootId, string path, string displayName)
        {
            melronexRegDll.Resource[] Resource = null;
            // The native Register takes the display name before the path, so the arguments are
            // reordered here, and no resources are sent.
            melronexRegDll.Register(syncRootId,displayName,path, Resource, 0);
        }

        public static bool IsSupport()
        {
            try
            {
                //ref https://docs.microsoft.com/en-us/windows/release-health/release-information
                var current = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                var buildNumberString = current?.GetValue("CurrentBuildNumber") as string;
                var result = Int32.TryParse(buildNumberString, out Int32 buildNumber);

                // A missing key, a missing value, unparsable text or any exception gives false.
                // Otherwise the build must be at least 17134.
                return result && buildNumber >= 17134;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsRegistered(string path)
        {
            int state = melronexRegDll.IsRegister(path);
            // Any negative native result means not registered. Zero and positive values both count
            // as registered.
            if(state < 0)
            {
                return false;
            }

            return true;
        }

        public static void Unregister(string syncRootId)
        {
            melronexRegDll.Unregister(syncRootId);
        }
    }
}
