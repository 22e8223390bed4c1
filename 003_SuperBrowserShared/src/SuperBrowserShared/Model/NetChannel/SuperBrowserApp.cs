using System;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The running app's services that the channels use: the command shell for helper commands.
    /// </summary>
    public class SuperBrowserApp
    {
        public static SuperBrowserApp SuperBrowser { get; } = new SuperBrowserApp();

        public Service AppService { get; } = new Service();

        public class Service
        {
            public string SslChannelTAG => "SslChanel";

            public string GetCommandShell()
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT ? "cmd.exe" : "/bin/sh";
            }
        }
    }
}
