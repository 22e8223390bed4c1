using Newtonsoft.Json.Linq;
using SuperBrowser.Res;
using SuperBrowserShared.Model;
using SuperBrowserShared.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SuperBrowser.Native;
using SuperBrowserShared.Util;
using System.IO.Pipes;
using SuperBrowser.Net;
using System.Windows.Threading;

namespace SuperBrowser.Model.WinMenu
{
    public class WinMenu : IWinMenuHander, IBrowserNotify, IUserObserver
    {
        private static String TAG = "WinMenu";
        private NotifyIcon notifyIcon;
        private IContainer components;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem ExitMenuItem;
        private ToolStripMenuItem EnterMenuItem;

        /// <summary>
        /// Windows shell API that returns the tray icon's screen rectangle. SetLastError lets a
        /// failing call be read back with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        private static extern Int32 Shell_NotifyIconGetRect([In] ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        /// <summary>
        /// Passed by ref to Shell_NotifyIconGetRect, so the field order and types must keep
        /// matching the native layout. Reordering fields breaks the call.
        /// </summary>
        private struct NOTIFYICONIDENTIFIER
        {
            public Int32 cbSize;
            public IntPtr hWnd;
            public Int32 uID;
            public Guid guidItem;
        }

        /// <summary>
        /// Native rectangle filled by Shell_NotifyIconGetRect. The four Int32 fields must stay in
        /// this order.
        /// </summary>
        private struct RECT
        {
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
        }

        public class PopData
        {
            public String key;
            public String msg;
            public int count;
        }

        public static IWinMenuHander instance = null;
        /// <summary>
        /// Lazy singleton without locking. If two threads call this at once before the first call
        /// completes, each can create its own WinMenu.
        /// </summary>
        public static IWinMenuHander GetInstance()
        {
            if (instance == null)
            {
                instance = new WinMenu();
            }
            return instance;
        }

        /// <summary>
        /// Private so that GetInstance stays the only way to create one.
        /// </summary>
        private WinMenu()
        {
        }

        private bool isInit = false;
        public void Init()
        {
        }
        private object icon_flicker_single;
        private string notifyText;
        private bool isPopMsgShowed = false;
        private string pipeServerName = null;
        private long lastTime;
        private string notifyText_MouserOn;
        private void OnInitializeComponent()
        {
        }

        private void ShowPopMsgForm()
        {
        }

        private void NotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private Icon icon_msg_notice;
        private Icon icon_default;
        private Icon CreateRedPointIcon(Icon res)
        {
            return null;
        }

        private List<PopData> dataList = new List<PopData>();
        private Dictionary<String, Action> dataCallback = new Dictionary<string, Action>();

        private List<PopData> GetDataList()
        {
            return null;
        }

        private void InvokeCallback(String key)
        {
        }

        private void AddDataList(PopData data, Action action)
        {
        }
        private void RemoveDataList(PopData data)
        {
        }
        private void RemoveAllDataList()
        {
        }
        private string last_notify_text = null;
        /// <summary>
        /// num defaults to 1, so a plain call counts one notice under key. The callback is
        /// optional.
        /// </summary>
        public void AddNotice(string key, string msg, int num = 1, Action callback = null)
        {
        }
        /// <summary>
        /// num defaults to int.MaxValue, so a call without a count clears every pending notice for
        /// key.
        /// </summary>
        public void RemoveNotice(string key, int num = int.MaxValue)
        {
        }

        private void NotifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void EnterMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
        }

        public bool isNeedRestart
        {
            get; private set;
        }

        public bool OnNotifyNewMsg(JObject jsonData)
        {
            return true;
        }
        /// <summary>
        /// The name is kept as spelled because it is part of the public surface.
        /// </summary>
        public void Hiden()
        {
        }

        static FieldInfo windowField;
        static FieldInfo idField;
        public static Rectangle GetIconRect(NotifyIcon icon)
        {
            return default(Rectangle);
        }
        static IntPtr GetHandle(object icon) { return default(IntPtr); }
        static int GetId(object icon) { return default(int); }

        #region login
        public void OnLogin(JObject result)
        {
        }
        public void OnLogout(String userId, String type, String msg)
        {
        }
        public void OnPreLogout(String userId, String info)
        {
        }
        #endregion

    }
}
