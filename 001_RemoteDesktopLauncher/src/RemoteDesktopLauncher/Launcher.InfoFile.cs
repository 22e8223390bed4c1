using System.IO;

namespace RemoteDesktopLauncher
{
    static internal partial class Launcher
    {
        /// <summary>
        /// The info reference is the path of the file holding the node's RDPInfo as JSON, written
        /// by the program that starts the launcher.
        /// </summary>
        static string LoadInfoJson(string infoRef)
        {
            return File.ReadAllText(infoRef);
        }
    }
}
