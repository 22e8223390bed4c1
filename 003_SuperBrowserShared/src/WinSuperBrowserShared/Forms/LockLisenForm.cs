/*
 * GetInstance builds one shared form on its first call. It reads the form's Handle so the native
 * window exists, records the process's session id and registers that handle for this session's
 * changes. DefWndProc then forwards each lock or unlock it sees, tagged with the recorded id.
 * Close unregisters the handle and drops the shared form.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using SuperBrowser.IPC;
using SuperBrowserCommonShared.IPC;

namespace WinSuperBrowserShared.Forms
{
    /// <summary>
    /// Hidden window that Windows tells of session changes (WTSRegisterSessionNotification); a lock
    /// or unlock of this session goes to the program's own IPC channel as "SessionLock" /
    /// "SessionUnlock". Mono has no wtsapi32, so no change is reported there.
    /// </summary>
    public class LockLisenForm : WndProcFrom
    {
        private static readonly Object TAG;
        private int session_id;
        private IntPtr intPtr;
        public static Object instance = null;

        /// <summary>
        /// Private, so new forms come only from GetInstance, which also registers them.
        /// </summary>
        private LockLisenForm() { }

        static LockLisenForm()
        {
            instance = null;
        }

        [DllImport("wtsapi32.dll")]
        private static extern bool WTSRegisterSessionNotification(IntPtr hWnd, int dwFlags);

        [DllImport("wtsapi32.dll")]
        private static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        public static LockLisenForm GetInstance()
        {
            if (instance == null)
            {
                var form = new LockLisenForm();
                form.intPtr = form.Handle;
                form.session_id = Process.GetCurrentProcess().SessionId;
                try
                {
                    // A failure here, such as the DLL being absent, is ignored: the form is still
                    // stored and simply never receives change messages.
                    WTSRegisterSessionNotification(form.intPtr, IPCConstant.NOTIFY_FOR_THIS_SESSION);
                }
                catch (Exception)
                {
                }
                instance = form;
            }
            return (LockLisenForm)instance;
        }

        public void Close()
        {
            try
            {
                WTSUnRegisterSessionNotification(intPtr);
            }
            catch (Exception)
            {
            }
            // Cleared so the next GetInstance creates and registers a fresh form instead of
            // returning this closed one.
            instance = null;
            base.Close();
        }

        protected override void DefWndProc(ref System.Windows.Forms.Message msg)
        {
            if (msg.Msg == IPCConstant.WM_WTSSESSION_CHANGE)
            {
                // WParam holds the change reason; codes other than lock and unlock pass through
                // without an IPC message.
                var state = msg.WParam.ToInt32();
                if (state == IPCConstant.WTS_SESSION_LOCK || state == IPCConstant.WTS_SESSION_UNLOCK)
                    CoreIPCChanne.SendMsgSelf(state == IPCConstant.WTS_SESSION_LOCK ? "SessionLock" : "SessionUnlock",
                        new JObject { ["session_id"] = session_id });
            }
            // Runs for every message, forwarded or not, so default handling is kept.
            base.DefWndProc(ref msg);
        }
    }
}
