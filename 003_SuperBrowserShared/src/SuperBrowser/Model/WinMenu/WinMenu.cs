/*
 * Keeps a tray icon that counts pending notices per key and lets the user act on them. Notices
 * arrive through AddNotice, RemoveNotice or OnNotifyNewMsg as PopData and are merged by key into
 * one list under a lock. Each change runs UpdateNotify, which switches between the plain and
 * red-dot icon and rebuilds the hover text. Hovering shows that text as a balloon, and a left
 * click or Enter runs the callback of the last listed key after clearing its notices. Init must
 * run before the icon exists; changes made earlier update the list but not the icon.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model;
using SuperBrowserShared.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SuperBrowserShared;
using System.IO.Pipes;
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

        [DllImport("shell32.dll", SetLastError = true)]
        private static extern Int32 Shell_NotifyIconGetRect([In] ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        private struct NOTIFYICONIDENTIFIER
        {
            public Int32 cbSize;
            public IntPtr hWnd;
            public Int32 uID;
            public Guid guidItem;
        }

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

        /// <summary>
        /// Created on the first GetInstance call; the private constructor leaves all setup to Init.
        /// </summary>
        public static IWinMenuHander instance = null;
        public static IWinMenuHander GetInstance()
        {
            if (instance == null)
            {
                instance = new WinMenu();
            }
            return instance;
        }

        private WinMenu()
        {
        }

        /// <summary>
        /// Makes Init build the tray icon and menu only once, however often it is called.
        /// </summary>
        private bool isInit = false;
        public void Init()
        {
            if (isInit)
                return;
            isInit = true;
            OnInitializeComponent();
        }
        private object icon_flicker_single;
        private string notifyText;
        private bool isPopMsgShowed = false;
        private string pipeServerName = null;
        private long lastTime;
        private string notifyText_MouserOn;
        /// <summary>
        /// Builds the menu, both icons and the visible tray icon, and hooks click and hover; the
        /// red-dot icon is derived from the default one here.
        /// </summary>
        private void OnInitializeComponent()
        {
            components = new Container();
            EnterMenuItem = new ToolStripMenuItem("Enter", null, EnterMenuItem_Click);
            ExitMenuItem = new ToolStripMenuItem("Exit", null, ExitMenuItem_Click);
            contextMenuStrip = new ContextMenuStrip(components);
            contextMenuStrip.Items.AddRange(new ToolStripItem[] { EnterMenuItem, ExitMenuItem });
            icon_default = SystemIcons.Application;
            icon_msg_notice = CreateRedPointIcon(icon_default);
            notifyText = Application.ProductName;
            notifyIcon = new NotifyIcon(components) { Icon = icon_default, Text = notifyText, ContextMenuStrip = contextMenuStrip, Visible = true };
            notifyIcon.MouseClick += NotifyIcon1_MouseClick;
            notifyIcon.MouseMove += NotifyIcon_MouseMove;
        }

        // 鼠标停在托盘上时，以气泡列出未读通知（每 3 秒最多一次）
        private void ShowPopMsgForm()
        {
            // isPopMsgShowed limits the balloon to one showing per change of notices, since
            // UpdateNotify clears it; a null text means there are no notices to show.
            if (isPopMsgShowed || notifyText_MouserOn == null || Environment.TickCount - lastTime < 3000)
                return;
            isPopMsgShowed = true;
            lastTime = Environment.TickCount;
            notifyIcon.ShowBalloonTip(3000, notifyText, notifyText_MouserOn, ToolTipIcon.Info);
        }

        private void NotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            ShowPopMsgForm();
        }

        private Icon icon_msg_notice;
        private Icon icon_default;
        /// <summary>
        /// Draws a red dot over the top-right quarter of a copy of res: for a 32×32 bitmap the
        /// ellipse starts at (16, 0) and is 16×16. The bitmap is disposed after GetHicon, and the
        /// returned Icon wraps that handle.
        /// </summary>
        private Icon CreateRedPointIcon(Icon res)
        {
            using (var bitmap = res.ToBitmap())
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.FillEllipse(Brushes.Red, bitmap.Width / 2, 0, bitmap.Width / 2, bitmap.Height / 2);
                return Icon.FromHandle(bitmap.GetHicon());
            }
        }

        /// <summary>
        /// Pending notices, one entry per key in the order keys first arrived; locking this list
        /// also guards dataCallback.
        /// </summary>
        private List<PopData> dataList = new List<PopData>();
        /// <summary>
        /// Callback per key, set by AddDataList and dropped together with that key's entry.
        /// </summary>
        private Dictionary<String, Action> dataCallback = new Dictionary<string, Action>();

        private List<PopData> GetDataList()
        {
            // Returns a copy so callers can read it outside the lock.
            lock (dataList)
                return new List<PopData>(dataList);
        }

        /// <summary>
        /// Reads the callback under the lock, clears every notice for key (which also drops the
        /// callback), then runs it after the lock is released.
        /// </summary>
        private void InvokeCallback(String key)
        {
            Action action;
            lock (dataList)
                dataCallback.TryGetValue(key, out action);
            RemoveNotice(key);
            action?.Invoke();
        }

        private void AddDataList(PopData data, Action action)
        {
            lock (dataList)
            {
                // Same key merges: AddNotice("a", "x", 2) then AddNotice("a", "y", 1) leaves one
                // entry with msg y and count 3, in the first one's position.
                var old = dataList.Find(m => m.key == data.key);
                if (old == null)
                    dataList.Add(data);
                else
                {
                    old.count += data.count;
                    old.msg = data.msg;
                }
                // A null action keeps any callback already stored for the key.
                if (action != null)
                    dataCallback[data.key] = action;
            }
            UpdateNotify();
        }
        private void RemoveDataList(PopData data)
        {
            lock (dataList)
            {
                var old = dataList.Find(m => m.key == data.key);
                // The entry goes only when its count drops to zero or below: from 3,
                // RemoveNotice(key, 1) leaves 2, while the default int.MaxValue removes it. An
                // unknown key changes nothing but still refreshes the icon.
                if (old != null && (old.count -= data.count) <= 0)
                {
                    dataList.Remove(old);
                    dataCallback.Remove(old.key);
                }
            }
            UpdateNotify();
        }
        private void RemoveAllDataList()
        {
            lock (dataList)
            {
                dataList.Clear();
                dataCallback.Clear();
            }
            UpdateNotify();
        }

        // 托盘图标：有未读通知时带红点，提示文字为各通知及其计数
        private void UpdateNotify()
        {
            var list = GetDataList();
            // Two entries with counts 3 and 1 give their messages as "msgA (3)" and "msgB (1)" on
            // separate lines; with none the text is null, which also stops the hover balloon.
            notifyText_MouserOn = list.Count == 0 ? null : string.Join("\n", list.ConvertAll(m => m.msg + " (" + m.count + ")"));
            // Reset on every change, even when the text is unchanged, so the next hover may show
            // the balloon again.
            isPopMsgShowed = false;
            // Icon and tooltip are only rewritten when the text changed; before Init there is no
            // icon to update.
            if (notifyIcon == null || last_notify_text == notifyText_MouserOn)
                return;
            last_notify_text = notifyText_MouserOn;
            notifyIcon.Icon = list.Count == 0 ? icon_default : icon_msg_notice;
            var text = notifyText_MouserOn ?? notifyText ?? "";
            // Without notices the product name is shown; longer text is cut to its first 63
            // characters.
            notifyIcon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
        }
        private string last_notify_text = null;
        /// <summary>
        /// count defaults to 1, so a plain call counts one notice under key. The callback is
        /// optional.
        /// </summary>
        public void AddNotice(string key, string msg, int count = 1, Action callback = null)
        {
            AddDataList(new PopData { key = key, msg = msg, count = count }, callback);
        }
        /// <summary>
        /// count defaults to int.MaxValue, so a call without a count clears every pending notice for
        /// key.
        /// </summary>
        public void RemoveNotice(string key, int count = int.MaxValue)
        {
            RemoveDataList(new PopData { key = key, count = count });
        }

        // 左键：处理最新的一条通知
        private void NotifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                EnterMenuItem_Click(sender, e);
        }

        private void EnterMenuItem_Click(object sender, EventArgs e)
        {
            var list = GetDataList();
            // The last entry is the key that first arrived most recently, since merged keys keep
            // their place; with no notices the click does nothing.
            if (list.Count > 0)
                InvokeCallback(list[list.Count - 1].key);
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            BaseConfig.Log.Write(TAG + ": exit");
            // Hides the tray icon before the application exits.
            Hiden();
            App.ExitApplication();
        }

        public bool isNeedRestart
        {
            get; private set;
        }

        /// <summary>
        /// A browser's notice, as PopData JSON: a positive count adds it, else the key's notices are removed.
        /// </summary>
        public bool OnNotifyNewMsg(JObject jsonData)
        {
            // The JSON carries key, msg and count but no callback, so a click on such a notice
            // only clears it. Returns true in every case.
            var data = jsonData.ToObject<PopData>();
            if (data.count > 0)
                AddNotice(data.key, data.msg, data.count);
            else
                RemoveNotice(data.key);
            return true;
        }
        public void Hiden()
        {
            if (notifyIcon != null)
                notifyIcon.Visible = false;
        }

        static FieldInfo windowField;
        static FieldInfo idField;
        /// <summary>
        /// Finds the icon's rectangle through the shell, using the NotifyIcon's window handle and
        /// id read by reflection; returns an empty Rectangle when the call fails or shell32 is
        /// missing.
        /// </summary>
        public static Rectangle GetIconRect(NotifyIcon icon)
        {
            var identifier = new NOTIFYICONIDENTIFIER { hWnd = GetHandle(icon), uID = GetId(icon) };
            // cbSize must hold the struct's own marshalled size, so it is set once the struct
            // exists.
            identifier.cbSize = Marshal.SizeOf(identifier);
            try
            {
                // Only a zero return counts as success.
                if (Shell_NotifyIconGetRect(ref identifier, out RECT rect) == 0)
                    return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
            }
            catch (DllNotFoundException)
            {
                // 非 Windows 无 shell32
            }
            return default(Rectangle);
        }
        static IntPtr GetHandle(object icon)
        {
            // Both FieldInfo lookups are cached in static fields; if a private field is not found,
            // the handle falls back to IntPtr.Zero and the id to 0.
            windowField = windowField ?? typeof(NotifyIcon).GetField("window", BindingFlags.NonPublic | BindingFlags.Instance);
            return (windowField?.GetValue(icon) as NativeWindow)?.Handle ?? IntPtr.Zero;
        }
        static int GetId(object icon)
        {
            idField = idField ?? typeof(NotifyIcon).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance);
            return idField?.GetValue(icon) as int? ?? 0;
        }

        #region login
        public void OnLogin(JObject result)
        {
        }
        public void OnLogout(String userId, String type, String msg)
        {
            // Logging out drops every notice and callback and resets the icon.
            RemoveAllDataList();
        }
        public void OnPreLogout(String userId, String info)
        {
        }
        #endregion

    }
}
