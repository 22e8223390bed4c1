/*
 * Wraps one browser core process and reports its life to three listeners. Open builds a
 * ProcessStartInfo from a BrowserMsg and starts the process. If asked, it forwards each stdout
 * line, then calls the started listener and, when waitExit is set, blocks in WaitExit. Start
 * instead watches a process handed over by SetProcess, on a long-running task. WaitExit records
 * the exit code, signals mExited and calls the exited listener; WaitForBrowserTimeoutExit depends
 * on that signal. The nested BrowserProfile holds one managed browser's identity, launch settings,
 * process wrapper, pid, status and synchronisation objects.
 */
using SuperBrowserShared.Model;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// One browser core process: started with the command line BrowserMsg carries (or attached by pid),
    /// watched until it exits. Open blocks until then.
    /// </summary>
    public class BrowserProgress
    {
        /// <summary>
        /// Values are cast to short for BrowserProfile.Status: CreateStartedListener sets Running
        /// and CloseOpeningBorwser sets Closed.
        /// </summary>
        public enum BrowserStatus
        {
            None = 0,
            Opening = 1,
            Success = 2,
            Running = 3,
            Closed = 4,
            CloseFail = 5,
        }

        public enum BrowserRunProgressMode
        {
            avK = 1,
        }

        /// <summary>
        /// Shared slot read by the child being started (the public profile string).
        /// </summary>
        public static class avY
        {
            public static string SbPublicUserProfileString;
        }

        private Process mProcess;
        private Action<BrowserProgress, int> mExitedListener;
        private Action<string> mOutputListener;
        private Action<BrowserProgress> mStartedListener;
        /// <summary>
        /// Set once by WaitExit and never reset, so after the process has exited
        /// WaitForBrowserTimeoutExit returns at once. It stays unset when Open runs with waitExit
        /// false and Start is not called.
        /// </summary>
        private readonly ManualResetEvent mExited = new ManualResetEvent(false);

        public Process Process => mProcess;

        public void SetProcessExitedListener(Action<BrowserProgress, int> listener)
        {
            mExitedListener = listener;
        }

        public void SetProcessOutputListener(Action<string> listener)
        {
            mOutputListener = listener;
        }

        // 进程启动后的回调
        public void SetProcessStartedListener(Action<BrowserProgress> listener)
        {
            mStartedListener = listener;
        }

        public void SetProcess(Process process)
        {
            mProcess = process;
        }

        // 监视已附加的进程直到退出
        public void Start()
        {
            // SetProcess must come first, because WaitExit reads mProcess. LongRunning gives the
            // blocking WaitForExit its own thread instead of tying up a pool thread for the
            // browser's whole lifetime.
            Task.Factory.StartNew(WaitExit, TaskCreationOptions.LongRunning);
        }

        public void Open(BrowserMsg msg, object scheduler, bool waitExit, bool redirect)
        {
            // UseShellExecute must be false for RedirectStandardOutput to be allowed.
            // CreateNoWindow keeps a console window from appearing for the core.
            ProcessStartInfo info = new ProcessStartInfo(msg.ExePath, msg.Arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = redirect,
            };
            mProcess = Process.Start(info);
            if (redirect)
            {
                // A null Data marks the end of the output stream, so it is not passed to the
                // listener. Lines arrive on a background thread.
                mProcess.OutputDataReceived += (s, e) => { if (e.Data != null) mOutputListener?.Invoke(e.Data); };
                // Asynchronous reading starts only after the handler is attached, so no early line
                // is lost.
                mProcess.BeginOutputReadLine();
            }

            // Runs right after the start and before any waiting, so the profile gets its pid while
            // the browser is still running.
            mStartedListener?.Invoke(this);
            if (waitExit)
            {
                // Blocks the caller until the browser exits; the exited listener then runs on this
                // same thread.
                WaitExit();
            }
        }

        private void WaitExit()
        {
            // Stays -1 when waiting or reading ExitCode throws, for example when no process was
            // ever set, so listeners see -1 rather than an exception.
            int code = -1;
            try
            {
                mProcess.WaitForExit();
                code = mProcess.ExitCode;
            }
            catch (Exception)
            {
            }

            // Signalled before the listener runs, so threads blocked in WaitForBrowserTimeoutExit
            // are released even if the listener throws.
            mExited.Set();
            mExitedListener?.Invoke(this, code);
        }

        // 关闭进程
        public void Close()
        {
            try
            {
                // Kill is skipped for an absent or already exited process. Any failure, such as
                // the process ending between the check and the kill, is swallowed.
                if (mProcess != null && !mProcess.HasExited)
                {
                    mProcess.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        // 等待浏览器退出，超时则结束它
        public void WaitForBrowserTimeoutExit()
        {
            // Waits at most 30000 ms, that is 30 s, for WaitExit's signal before killing the
            // process through Close.
            if (!mExited.WaitOne(30000))
            {
                Close();
            }
        }

        /// <summary>
        /// A browser as the manager keeps it: id and duplicate, launch settings, process, status.
        /// </summary>
        public class BrowserProfile : IDisposable
        {
            private readonly ManualResetEvent mCloseEvent = new ManualResetEvent(false);

            public BrowserProfile()
            {
            }

            /// <summary>
            /// browserId may be any object and is stored as its string, or null. starInfo becomes
            /// null when it is not a StarBrowseInfo, and VPNUnique then stays null too.
            /// </summary>
            public BrowserProfile(object browserId, int runType, object starInfo, CoreType coreType = CoreType.Undefined, int duplicate = 0)
            {
                BrowserId = browserId?.ToString();
                RunningBrowserType = runType;
                StarBrowseInfo = starInfo as StarBrowseInfo;
                CoreType = coreType;
                Duplicate = duplicate;
                VPNUnique = StarBrowseInfo?.VPNUnique;
            }

            public string BrowserId { get; }
            public int Duplicate { get; }
            public int RunningBrowserType { get; }
            public StarBrowseInfo StarBrowseInfo { get; }
            public CoreType CoreType { get; set; }
            public IBrowserDataProvider DataProvider { get; set; }
            public BrowserProgress Process { get; set; }
            public short Status { get; set; }
            public short PreviewStatus { get; set; }
            public int CloseExitState { get; set; }
            public int CloseMode { get; private set; }
            public int ThreadId { get; set; }
            public bool CloseDuplicateSign { get; set; }
            public long Pid { get; private set; }
            public IntPtr CefExt_ProcessCdefHandle { get; private set; }
            /// <summary>
            /// Returns the same value that SetProcessIdAndHandle stores. CreateStartedListener
            /// passes Process.Handle there.
            /// </summary>
            public IntPtr MainWindowHandle => CefExt_ProcessCdefHandle;
            public IntPtr EmbedBrowserHandle { get; set; }
            public DateTime LastUpdateTime { get; set; }
            /// <summary>start time (ms)</summary>
            public long StartTime { get; set; }
            /// <summary>injected socket's port and key</summary>
            public int InjectedSocketPort { get; set; }
            public string InjectedSocketKey { get; set; }
            public string VPNUnique { get; set; }
            public bool IsPublicUserProfile { get; set; }
            public string SbPublicUserProfileString { get; set; }
            public Func<object, Task> WaitDelegate { get; set; }
            public ManualResetEvent BrowserOpenThreadEvent { get; set; }
            public SemaphoreSlim MutexHelper_WaitQueue { get; set; }
            public SemaphoreSlim MutexHelper_StartProgres { get; set; }

            public void SetProcessIdAndHandle(int pid, IntPtr handle)
            {
                Pid = pid;
                CefExt_ProcessCdefHandle = handle;
            }

            public void UpdateCloseMode(int mode)
            {
                CloseMode = mode;
            }

            public void ReleaseCloseEvent()
            {
                mCloseEvent.Set();
            }

            public Task WaitDelegateAction(object item)
            {
                // Returns an already completed task when no delegate is set or the delegate
                // returns null, so callers can always await the result.
                return WaitDelegate?.Invoke(item) ?? Task.FromResult(0);
            }

            public void Dispose()
            {
                // Only the close event is disposed; the process wrapper and the semaphores are
                // left to their owners.
                mCloseEvent.Dispose();
            }
        }
    }
}
