/*
 * Keeps a queue of notifications for one WPF popup window and decides which one is on screen.
 * Notices arrive through NewNotice or OnCallback, which wraps a callback string into a fixed
 * notice. Both go through Add, which drops duplicates, re-sorts the list and picks Current. Next
 * and the two commands move past or remove Current and update the bound properties, raising change
 * notifications for the view. Showing and hiding go through SetVisibility, which fires
 * OnWindowVisibleChanging at once so listeners can animate, then applies the last requested state
 * to the window after the slide time.
 */
using System;
using System.Collections.Generic;
using NoticeShared;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NoticeUI
{
    /// <summary>
    /// Notification Window 的檢視模型
    /// </summary>
    public class MainWindowViewModel : BaseViewModel, INoticeObserver, ICallbackObserver
    {
        /// <summary>
        /// May be null; ChangeVisibility then skips every change to the window, and only the event
        /// still fires.
        /// </summary>
        private readonly System.Windows.Window mWindow;     //mainwindow. 用來Close自己.

        /// <summary>
        /// 存放公告清單的 List
        /// </summary>
        private List<NoticeInfo> Notices;
        /// <summary>
        ///  顯示 NoticeUI 的 動畫時間
        /// </summary>
        private readonly float SlideSeconds;
        /// <summary>
        /// Backing fields for bound properties; each setter below raises OnPropertyChanged for its
        /// own name.
        /// </summary>
        private int _count;
        private string _btnname;
        private static string defaultBtnname;
        private string _showTitle;
        private static string defaultTitle;
        private NoticeInfo _Current;
        private MessageType _CurrentPage;

        /// <summary>
        /// The command setters raise no change notice; both commands are assigned in the
        /// constructor.
        /// </summary>
        private ICommand _CloseCommand;
        private ICommand _NextCommand;
        /// <summary>
        /// Defaults until changed: status bar collapsed, close button visible.
        /// </summary>
        private Visibility _statusBarVisibility = Visibility.Collapsed;
        private Visibility _closeButtonVisibility = Visibility.Visible;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NewNotice(NoticeInfo noticeInfo)
        {
            // A notice without a type is treated as Information, so it enters Add with a type to
            // sort on.
            var type = noticeInfo.Type;
            if (type.HasValue == false)
                noticeInfo.Type = MessageType.Information;
            Add(noticeInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnCallback(string callback)
        {
            // The callback text becomes the body of an email payload, which is serialized to JSON
            // and stored in SourceValue; the rest of the notice uses fixed texts, icon and
            // settings.
            EmailReceiveJsonData EmailObject;
            EmailObject = new EmailReceiveJsonData();
            EmailObject.Subject = "NTD 合併交割結果通知單";
            EmailObject.PreviewBody = "點擊查看郵件...";
            EmailObject.Body = callback;
            SourceNoticeJsonData projectObject;
            projectObject = new SourceNoticeJsonData();
            projectObject.Name = "NTD交割通知";
            projectObject.Content = EmailObject;
            String projectJsonString;
            projectJsonString = JsonConvertBuilder.JsonSerialize<SourceNoticeJsonData>(projectObject);
            NoticeShared.NoticeMessageInfo noticeInfoJson = new NoticeShared.NoticeMessageInfo();
            noticeInfoJson.Title = "NTD交割通知";
            noticeInfoJson.Body = "NTD交割通知";
            noticeInfoJson.InfoType = "NTD交割通知";
            noticeInfoJson.Icon = NoticeIcon.NTDEmail;
            noticeInfoJson.Type = MessageType.Information;
            noticeInfoJson.Timeliness = 30;
            noticeInfoJson.State = MessageConfirm.Yes;
            noticeInfoJson.Callback = callback;
            noticeInfoJson.IsShowNotification = true;
            noticeInfoJson.Button1Name = "TransNO";

            // A fixed query address is stored as the notice Url; it does not depend on the
            // callback text.
            noticeInfoJson.Url = "https://service.example:8443/api/crud/account/ACCOUNT_TOKEN/select?checker:objectType=EMAIL_RECEIVE_4TL&checker:conditions=MESSAGE_ID%3D0000000000%40MAILHOST&result:identifier=EMAIL_RECEIVE_4TL";
            noticeInfoJson.Source = "NTD交割通知";
            noticeInfoJson.SourceValue = projectJsonString;
            noticeInfoJson.Time = DateTime.Now;
            // TimeString is written with the invariant culture; Add later reparses it only when it
            // contains a '.'.
            noticeInfoJson.TimeString = noticeInfoJson.Time.ToString(CultureInfo.InvariantCulture);

            // Goes through NewNotice, so it is deduplicated and queued like any other notice.
            NewNotice(noticeInfoJson);
        }

        #region Properties

        public int Count
        {
            get { return _count; }
            set { _count = value; OnPropertyChanged(nameof(Count)); }
        }

        /// <summary>
        /// Add and Next fill it from the Button1Name of the shown notice, falling back to the
        /// localized default when that is null or empty.
        /// </summary>
        public string Btnname     // 決定要不要顯示右邊的按鈕
        {
            get { return _btnname; }
            set { _btnname = value; OnPropertyChanged(nameof(Btnname)); }
        }

        public string ShowTitle
        {
            get { return _showTitle; }
            set { _showTitle = value; OnPropertyChanged(nameof(ShowTitle)); }
        }

        /// <summary>
        /// Has no setter to raise a change notice, so Add raises SourceName itself after changing
        /// Current.
        /// </summary>
        public string SourceName
        {
            get { return Current?.Source; }
        }

        /// <summary>
        /// Set only inside Add and Next; CloseCommand removes the shown notice from Notices without
        /// replacing Current.
        /// </summary>
        public NoticeInfo Current
        {
            get { return _Current; }
            private set { _Current = value; OnPropertyChanged(nameof(Current)); }
        }

        /// <summary>
        /// Taken from Current.NoticeType; Add checks it for Critical before queuing a new notice.
        /// </summary>
        public MessageType CurrentPage
        {
            get { return _CurrentPage; }
            private set { _CurrentPage = value; OnPropertyChanged(nameof(CurrentPage)); }
        }

        /// <summary>
        ///  關閉視窗的 指令
        /// </summary>
        public ICommand CloseCommand
        {
            get { return _CloseCommand; }
            set { _CloseCommand = value; }
        }

        /// <summary>
        /// 下一個資訊的 指令
        /// </summary>
        public ICommand NextCommand
        {
            get { return _NextCommand; }
            set { _NextCommand = value; }
        }

        /// <summary>
        /// 最後一次要求的視窗狀態（SetVisibility）
        /// </summary>
        public Visibility Visibility { get; private set; } = Visibility.Hidden;

        public Visibility StatusBarVisibility
        {
            get { return _statusBarVisibility; }
            set { _statusBarVisibility = value; OnPropertyChanged(nameof(StatusBarVisibility)); }
        }

        public Visibility CloseButtonVisibility
        {
            get { return _closeButtonVisibility; }
            set { _closeButtonVisibility = value; OnPropertyChanged(nameof(CloseButtonVisibility)); }
        }

        /// <summary>
        /// 剩餘顯示時間；-1 表示動畫後立即隱藏
        /// </summary>
        public int Remaining { get; set; }

        /// <summary>
        /// 滑入動畫進行中
        /// </summary>
        public bool IsNowAnimating { get; set; }

        public bool IsShowItself { get; set; }

        public int? ChangeSize { get; set; }

        public double Size { get; set; }

        /// <summary>
        /// 視窗所在角落，取自目前通知的 NoticeUIPosision
        /// </summary>
        public InitialPosition Position => (InitialPosition)Enum.Parse(typeof(InitialPosition),
            (Current?.NoticeUIPosision ?? NoticeInfo.NoticeUIStartPosition.RightBottom).ToString());

        #endregion

        #region Constructers

        [MethodImpl(MethodImplOptions.NoInlining)]
        static MainWindowViewModel()
        {
            // Loaded once for the type; Add and Next fall back to these localized texts when a
            // notice has no button name or, in Next, no title.
            defaultBtnname = LanguageHelper.GetText(TextEnum.L00071);
            defaultTitle = LanguageHelper.GetText(TextEnum.L00083);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainWindowViewModel(Window window)
        {
            /// 將swindow save起來, 在內部需要close自己.
            mWindow = window;

            //取得, 建立,  Notices 
            Notices = new List<NoticeInfo>();

            // Set Commands
            CloseCommand = new RelayCommand((param) => { Client.UI_Send_Close(); Notices.Remove(Current); if (param is bool == false) SetVisibility(Visibility.Hidden); });
            // Notifies the client first, then moves on; see Next for the case where no other
            // notice is queued.
            NextCommand = new RelayCommand((param) => { Client.UI_Send_Next(); Next(); });

            // Set Other
            SlideSeconds = 2;
        }

        #endregion


        #region Methods

        /// <summary>
        /// 增加一個要顯示的資訊。
        /// </summary>
        /// <param name="info">要顯示的資訊</param>
        /// <returns>成功就傳回 true</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Add(NoticeInfo info)
        {
            // A Critical notice on screen is moved past before the new one is queued; if another
            // notice exists, Next removes it from the list, so it is not shown again.
            if (CurrentPage == MessageType.Critical)
                Next();

            // A duplicate by NoticeInfoEquals returns false without touching Current, Count or
            // visibility.
            if (Notices.Any(t => t.NoticeInfoEquals(info)) == false)
                Notices.Add(info);
            else
                return false;
            
            // Sorted by Type, highest enum value first, then by Time, newest first; a new list
            // replaces Notices instead of reordering it in place.
            Notices = Notices.OrderByDescending(t => t.Type).ThenByDescending(t => t.Time).ToList();

            var first = Notices.First();
            // When any Critical notice exists, the last one in this order wins over the first
            // item. Example: Critical notices at 10:00 and 10:05 sort as 10:05 then 10:00, so the
            // 10:00 one becomes Current.
            var lastCritical = Notices.LastOrDefault(t => t.Type == MessageType.Critical);
            Current = lastCritical ?? first;
            CurrentPage = Current.NoticeType;

            // With no '.' in TimeString (or none at all), x is -1, Substring throws, the empty catch swallows it
            // and TimeString keeps its old text. With a '.', the text before it is parsed and
            // rewritten: "10:20:30.123" is parsed from "10:20:30".
            int x = Current.TimeString?.IndexOf('.') ?? -1;
            try
            {
                string dateString = Current.TimeString.Substring(0, x);
                DateTime date = Convert.ToDateTime(dateString);
                Current.TimeString = date.ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
            }

            if (info.Button1Name != null)
                info.Button1Name = info.Button1Name;
            if (info.Button2Name != null && info.Button2Name.Length > 0)
                info.Button2Name = info.Button2Name;

            // The title comes from Current, the notice on screen (a critical one may have been
            // chosen instead of the added one).
            ShowTitle = Current.Title;
            // SourceName reads Current, so its binding is refreshed here by hand.
            OnPropertyChanged(nameof(SourceName));

            // Example: a Button1Name of "" or null shows defaultBtnname, while "TransNO", as set
            // by OnCallback, is shown as it is.
            switch (Current.Button1Name)
            {
                case "": { Btnname = defaultBtnname; } break;
                case null: { Btnname = defaultBtnname; } break;
                default:
                    {
                        Btnname = Current.Button1Name;
                    }
                    break;
            }


            // Count includes the notice currently on screen.
            Count = Notices.Count();

            // Only asks to show the window when it was not already asked to be visible.
            if (Visibility != Visibility.Visible)
                SetVisibility(Visibility.Visible);
            return true;
        }

        /// <summary>
        ///     顯示下一個
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Next()
        {
            // Picks the first notice in list order that is not Current, compared with !=. With
            // only Current left, nothing changes and Current stays in the list.
            var next = Notices.FirstOrDefault(t => t != Current);
            if (next == null)  //在last位置, 不進行.
                return;
            else
                Notices.Remove(Current);

            // Current was removed from Notices just above, so Count drops by one. Example: with
            // three queued notices, Next leaves two and Count becomes 2.
            Current = next;
            CurrentPage = Current.NoticeType;
            // Set again by the switch below, which falls back to defaultTitle for a null or empty
            // title.
            ShowTitle = Current.Title;
            if (Current.Button1Name != null)
                Current.Button1Name = Current.Button1Name;
            if (Current.Button2Name != null && Current.Button2Name.Length > 0)
                Current.Button2Name = Current.Button2Name;

            switch (next.Button1Name)
            {
                case "": { Btnname = defaultBtnname; } break;
                case null: { Btnname = defaultBtnname; } break;
                default:
                    {
                        Btnname = next.Button1Name;
                    }
                    break;
            }

            switch (next.Title)
            {
                case "": { ShowTitle = defaultTitle; } break;
                case null: { ShowTitle = defaultTitle; } break;
                default:
                    {
                        ShowTitle = next.Title;
                    }
                    break;
            }

            // The same trim as in Add, but the rewritten text uses the current culture, not the
            // invariant one.
            int x = next.TimeString?.IndexOf('.') ?? -1;
            try
            {
                string dateString = next.TimeString.Substring(0, x);
                DateTime date = Convert.ToDateTime(dateString);
                next.TimeString = date.ToString(CultureInfo.CurrentCulture);
            }
            catch
            {
            }


            Count = Notices.Count();

            // A notice marked not to show hides the window but still becomes Current. Next never
            // asks to show the window, so a hidden window stays hidden here.
            if (next.IsShowNotification == false)
                SetVisibility(Visibility.Hidden);
        }

        #endregion


        /// <summary>
        /// Raised by SetVisibility before the window changes; handlers receive the requested state,
        /// the slide time, the notice and IsFirst.
        /// </summary>
        public event EventHandler<VisibilityEventArgs> OnWindowVisibleChanging;
        /// <summary>
        /// 設定顯示及隱藏視窗
        /// </summary>
        /// <param name="visibility">視窗要顯示或隱藏</param>
        private async void SetVisibility(Visibility visibility)
    {
        // Listeners get the requested state, the notice and the slide time at once so the
        // animation can start before the window actually changes.
        var isFirst = Visibility != Visibility.Visible;
        // isFirst was read before this assignment, so it is true when the previous request was
        // Hidden or Collapsed, or when none was made yet, since the property starts as Hidden.
        Visibility = visibility;
        OnWindowVisibleChanging?.Invoke(this, new VisibilityEventArgs(visibility, SlideSeconds) { NoticeInfo = Current, IsFirst = isFirst });

        // The window changes only after the slide time has passed, 2 seconds as set in the
        // constructor, to the state requested last; the continuation stays on the window's thread.
        await Task.Delay(TimeSpan.FromSeconds(SlideSeconds));
        // Example: Hidden is requested, then Visible within 2 seconds. Both delays end by applying
        // Visible, because each passes the property and not its own argument.
        ChangeVisibility(Visibility);
    }

    private void ChangeVisibility(Visibility visibility)
    {
        // Without a window, show and hide requests do nothing beyond raising the event.
        if (mWindow != null)
        {
            // Applies the requested state.
            mWindow.Visibility = visibility;

            if (mWindow.Visibility == Visibility.Visible)
            {
                // Resets the title to Current.Title, replacing a defaultTitle that Next may have
                // set for an empty title.
                this.ShowTitle = Current.Title;
                mWindow.Activate();  //搶到前景, unless 有MessageBox等model輸出
            }
        }
    }

    /// <summary>
    ///     次要的視窗視覺改變所需事件參數
    /// </summary>
    public class VisibilityEventArgs : EventArgs
    {
        #region Fields
        #endregion

        #region Properties

        public Visibility Visibility { get; set; }
        public float SlideSeconds { get; set; }
        public NoticeInfo NoticeInfo { get; set; }
        public Notice1.NoticeConfig.NoticeCore NoticeCore { get; set; }
        /// <summary>
        /// 視窗原本未顯示（淡入從 0 開始）
        /// </summary>
        public bool IsFirst { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Takes only the state and the slide time; SetVisibility adds NoticeInfo and IsFirst
        /// through an object initializer.
        /// </summary>
        public VisibilityEventArgs(Visibility visibility, float slideSeconds)
        {
            Visibility = visibility;
            SlideSeconds = slideSeconds;

        }

        #endregion
    }

    }
}
