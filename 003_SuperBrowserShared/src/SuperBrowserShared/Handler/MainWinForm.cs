using System;
using System.Threading;
using System.Threading.Tasks;
using SuperBrowserShared.Model;

namespace SuperBrowserShared.Handler
{
    /// <summary>
    /// The client's main window as the per-browser checks use it: it closes every browser (through
    /// the browser manager), runs work for the UI and waits for a page's answer.
    /// </summary>
    public class MainWinForm
    {
        /// <summary>
        /// The open pages stay in each profile (the browser core keeps its session), so nothing is saved apart.
        /// </summary>
        public void SaveWorkspacePage(object page, bool isClose, bool isShow)
        {
        }

        public void CloseAll()
        {
            BrowserManagerModel.CloseAllWebBrowser(0);
        }

        public void InvokeOnMainThread(Action action)
        {
            action();
        }

        public void InvokeOnMainThreadDelay(int milliseconds, Action action)
        {
            Task.Delay(milliseconds).ContinueWith(t => action());
        }

        public WaitEvent AddWaitEvent(string id)
        {
            return new WaitEvent(id + "_" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// A wait for the answer of a page, which is handed the handle; no page answers here, so a wait ends at its timeout.
        /// </summary>
        public class WaitEvent : IDisposable
        {
            private readonly string handle;
            private readonly ManualResetEvent done = new ManualResetEvent(false);

            public WaitEvent(string handle)
            {
                this.handle = handle;
            }

            public string GetHandle() => handle;

            /// <summary>
            /// Waits up to seconds for the answer; onTimeout runs when none came.
            /// </summary>
            public void WaitOne(Action onTimeout, int seconds)
            {
                if (!done.WaitOne(TimeSpan.FromSeconds(seconds)))
                    onTimeout();
            }

            public void Dispose()
            {
                done.Dispose();
            }
        }
    }
}
