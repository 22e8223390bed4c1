using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SuperBrowserShared.Util
{
    /// <summary>
    /// The default browser: the user's http and https open commands (HKCU\Software\Classes) name the client.
    /// </summary>
    public static class RegeditUtil
    {
        private static readonly string[] Protocols = { "http", "https" };

        private static string OpenCommand => "\"" + Application.ExecutablePath + "\" \"%1\"";

        public static bool IsDefaultBrowser()
        {
            return Array.TrueForAll(Protocols, p => (Registry.CurrentUser.OpenSubKey($@"Software\Classes\{p}\shell\open\command")?.GetValue("") as string) == OpenCommand);
        }

        public static void SetDefaultBrowser()
        {
            foreach (string protocol in Protocols)
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey($@"Software\Classes\{protocol}\shell\open\command"))
                    key.SetValue("", OpenCommand);
        }
    }
}
