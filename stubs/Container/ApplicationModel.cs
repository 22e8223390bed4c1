// Stand-in for the proprietary container library's ApplicationModel (not served), which starts and
// quits the container store. It runs no store: it keeps the store's state (running, from which
// install path, on which url) so that ContainerModule's calls land somewhere.
namespace Drarotec.Testify.iPSWeb.CJE.Container.Model
{
    public class ApplicationModel
    {
        public static bool Running { get; private set; }
        public static string InstallPath { get; private set; }
        public static string Url { get; private set; }

        public void StartStore(string installPath, string url, bool show)
        {
            (Running, InstallPath, Url) = (true, installPath, url);
        }

        public void CmdQuit(bool force)
        {
            Running = false;
        }
    }
}
