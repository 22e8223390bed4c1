/*
 * Exposes two native methods that run their work through SBB.ApplicationContext.Invoke: one opens
 * a store at the given url using the app setup path, and the other quits.
 */
using Newtonsoft.Json.Linq;
using Drarotec.Testify.iPSWeb.CJE.Container.Model;

namespace SuperBrowserShared.Modules
{
    public class ContainerModule : BaseNativeModule
    {
        private static readonly object sAppInstallDataLock = new object();

        public override string Name => nameof(ContainerModule);

        [NativeMethod]
        public void GarlaTra(string url)
        {
            SBB.ApplicationContext.Invoke(() =>
            {
                string installPath = Utils.GetAppSetupPath();
                new ApplicationModel().StartStore(installPath, url, true);
            });
        }

        [NativeMethod]
        public void CloseContainer()
        {
            SBB.ApplicationContext.Invoke(() =>
            {
                // A new ApplicationModel is built on each call, so no instance is kept between
                // calls.
                new ApplicationModel().CmdQuit(true);
            });
        }
    }
}
