/*
 * Opens a remote desktop form whose connection details come from JSON obtained via LoadInfoJson on
 * the first argument, and whose pipe name is the second argument.
 */
using System;
using System.Windows.Forms;

namespace RemoteDesktopLauncher
{
    static internal partial class Launcher
    {
        [STAThread]
        static void Main(params string[] args)
        {
            // Any other argument count exits silently without showing a window.
            if (args == null || args.Length != 2)
            {
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string m = LoadInfoJson(args[0]);
            Application.Run(new vps.RemoteDesktopForm()
            {
                PipeName = args[1],
                RDPInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<vps.RDPInfo>(m)
            });
        }
    }
}
