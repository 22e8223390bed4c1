/*
 * Drives a notice window that shows queued NoticeInfo items one at a time. The constructor takes
 * the list from NoticeService and shows its first entry. It fills the primary button's callback,
 * text and colour from that entry, or from RuleAppSettings when the entry has no primary button.
 * NewNotice and Add append later arrivals, and Next or OnCallback step through them until
 * OnCallback closes the window after the last one. msgIndex, Count, allMsgCount and the list
 * together produce the counter text, and each setter raises change notices for the values the view
 * derives from it.
 */
namespace NoticeUI
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using NoticeShared;

    using UIShared;

    public class MainWindowVersionViewModel : BaseViewModel, INoticeObserver, ICallbackObserver
    {

        /// <summary>
        /// Supplies the Dispatcher that runs NewNotice and OnCallback work on the UI thread, and is
        /// closed once the last notice has been handled.
        /// </summary>
        private readonly Window mWindow;

        /// <summary>
        /// Set from NoticeService.Instance.Notices in the constructor; Add appends to it and
        /// OnHideComplete removes from its front.
        /// </summary>
        private List<NoticeInfo> Notices;

        private readonly float SlideSeconds;

        private int _Count;

        private string _Btnname;

        /// <summary>
        /// Static, so the localized text is looked up once for the type rather than once per
        /// instance.
        /// </summary>
        private static string defaultBtnname = LanguageHelper.GetText(TextEnum.L00071);

        private string _ShowTitle;

        /// <summary>
        /// Used as the title when the first notice has no CleanTitle.
        /// </summary>
        private static string defaultTitle = LanguageHelper.GetText(TextEnum.L00083);

        /// <summary>
        /// The msg number.
        /// </summary>
        public int msgIndex;

        /// <summary>
        /// Counts every notice seen since construction, including ones OnHideComplete has since
        /// removed, so it can exceed Notices.Count; CountIndex uses the difference as an offset.
        /// </summary>
        public int allMsgCount;

        /// <summary>
        /// Ignores a notice whose non-empty eventID matches one already in the list; a notice with
        /// a null or empty eventID is never treated as a duplicate. The check reads the list before
        /// the dispatcher runs Add.
        /// </summary>
        public void NewNotice(NoticeInfo noticeInfo)
        {
            if (this.Notices.Exists(t => !string.IsNullOrEmpty(t.eventID) && t.eventID.Equals(noticeInfo.eventID)))
            {
                return;
            }

            this.mWindow.Dispatcher.Invoke(() => this.Add(noticeInfo));
        }

        /// <summary>
        /// The callback string is not read. Each call advances to the next notice, or closes the
        /// window when the current one is the last or the list is empty (Count 0 makes the test 0
        /// &lt; -1, which is false).
        /// </summary>
        public void OnCallback(string callback)
        {
            this.mWindow.Dispatcher.Invoke(() =>
            {
                if (this.msgIndex < this.Count - 1)
                {
                    this.Next();
                }
                else
                {
                    this.mWindow.Close();
                }
            });
        }

        /// <summary>
        /// The other three names raised here are computed from Count, so the view refreshes them
        /// whenever Count changes.
        /// </summary>
        public int Count
        {
            get { return this._Count; }
            set
            {
                this._Count = value;
                this.OnPropertyChanged("Count");
                this.OnPropertyChanged("CountIndex");
                this.OnPropertyChanged("NextShowLine");
                this.OnPropertyChanged("NextHidenLine");
            }
        }

        public string Btnname
        {
            get { return this._Btnname; }
            set
            {
                this._Btnname = value;
                this.OnPropertyChanged("Btnname");
            }
        }

        public string ShowTitle
        {
            get { return this._ShowTitle; }
            set
            {
                this._ShowTitle = value;
                this.OnPropertyChanged("ShowTitle");
            }
        }


        /// <summary>
        /// NextHidenLine is always the opposite of this: it is visible with one notice or none.
        /// </summary>
        public Visibility NextShowLine => this.Count > 1 ? Visibility.Visible : Visibility.Hidden;

        public Visibility NextHidenLine => this.Count <= 1 ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// From 100 notices on, the text is fixed at " 99+". Otherwise the position adds the
        /// removed count (allMsgCount minus Notices.Count) to msgIndex + 1. For example, with
        /// allMsgCount 5, three notices left and msgIndex 0, it reads " 3/5".
        /// </summary>
        public string CountIndex
        {
            get
            {
                return this.Count >= 100
                           ? " 99+"
                           : " " + (this.allMsgCount - this.Notices.Count + this.msgIndex + 1) + "/" + this.allMsgCount;
            }
        }

        /// <summary>
        /// When there is no current notice, the null-conditional access passes null to
        /// PluginSource.
        /// </summary>
        public string SourceName => LocationHelper.PluginSource(this.Current?.pluginType);

        private NoticeInfo _Current;
        /// <summary>
        /// Setting Current also refreshes SourceName and CountIndex, which both depend on it.
        /// </summary>
        public NoticeInfo Current
        {
            get { return this._Current; }
            private set
            {
                this._Current = value;
                this.OnPropertyChanged("Current");
                this.OnPropertyChanged("SourceName");
                this.OnPropertyChanged("CountIndex");
            }
        }

        private MessageType _CurrentPage;

        public MessageType CurrentPage
        {
            get { return this._CurrentPage; }
            private set
            {
                this._CurrentPage = value;
                this.OnPropertyChanged("CurrentPage");
            }
        }

        private ICommand _CloseCommand;
        public ICommand CloseCommand
        {
            get { return this._CloseCommand; }
            set
            {
                this._CloseCommand = value;
            }
        }

        private ICommand _NextCommand;
        public ICommand NextCommand
        {
            get { return this._NextCommand; }
            set
            {
                this._NextCommand = value;
            }
        }
        
        private string _PrimaryColor;
        public string PrimaryColor
        {
            get { return this._PrimaryColor; }
            set
            {
                this._PrimaryColor = value;
                this.OnPropertyChanged("PrimaryColor");
            }
        }

        private string _PrimaryText;
        public string PrimaryText
        {
            get { return this._PrimaryText; }
            set
            {
                this._PrimaryText = value;
                this.OnPropertyChanged("PrimaryText");
            }
        }

        private string _PrimaryCallback;
        public string PrimaryCallback
        {
            get { return this._PrimaryCallback; }
            set
            {
                this._PrimaryCallback = value;
            }
        }

        private ICommand _PrimaryCommand;
        public ICommand PrimaryCommand
        {
            get { return this._PrimaryCommand; }
            set
            {
                this._PrimaryCommand = value;
            }
        }
        /// <summary>
        /// Order matters here: Current must be set before the button values are read from it, and
        /// Count before the page is chosen.
        /// </summary>
        public MainWindowVersionViewModel(Window window)
        {
            this.mWindow = window;
            this.Notices = NoticeService.Instance.Notices;
            this.msgIndex = 0;
            this.Count = this.Notices.Count;

            // An empty list leaves Current null until Add supplies the first notice.
            this.Current = this.Notices.Count > this.msgIndex ? this.Notices[this.msgIndex] : null;
            // The total so far; Add raises it with each new notice.
            this.allMsgCount = this.Notices.Count;
            this.CurrentPage = MessageType.Single;
            // The lambda reads Current when the command runs, so it acts on whichever notice is on
            // screen at that moment.
            this.CloseCommand = new RelayCommand(x => NoticeService.Instance.Execute(this.Current?.callBack, this));
            this.NextCommand = new RelayCommand(x => this.Next());
            CallbackMessager.Instance.Register(this);
            // The page is chosen only here; later calls to Add change Count but not CurrentPage.
            if (this.Count > 1)
            {
                this.CurrentPage = MessageType.Multi;
            }

            // When a notice has no primary button (or there is no notice yet), the callback, text
            // and colour come from RuleAppSettings.
            this.PrimaryCallback = this.Current?.primaryButton == null ? RuleAppSettings.Instance.PrimaryCallback : this.Current.primaryButton.callBack;
            this.PrimaryText = this.Current?.primaryButton == null ? RuleAppSettings.Instance.PrimaryName : this.Current.primaryButton.Btnname;
            this.PrimaryColor = this.Current?.primaryButton == null ? RuleAppSettings.Instance.PrimaryColor : this.Current.primaryButton.color;
            this.PrimaryCommand = new RelayCommand(x => NoticeService.Instance.Execute(this.PrimaryCallback, this));
            // The clean button text and the title come from the first notice or from the localized
            // defaults; Next does not set them again.
            this.Btnname = this.Current?.cleanButton == null ? defaultBtnname : this.Current.cleanButton.Btnname;
            this.ShowTitle = this.Current?.CleanTitle == null ? defaultTitle : this.Current.CleanTitle;
        }

        /// <summary>
        /// Does nothing on the last notice or when there are fewer than two. For example, with
        /// Count 3 and msgIndex 1, it moves to index 2 and reloads the primary callback, text and
        /// colour, falling back to RuleAppSettings for a notice without a primary button.
        /// </summary>
        public void Next()
        {
            if (this.Count > 1 && this.msgIndex < this.Count - 1)
            {
                this.Current = this.Notices[++this.msgIndex];
                this.PrimaryCallback = this.Current.primaryButton == null ? RuleAppSettings.Instance.PrimaryCallback : this.Current.primaryButton.callBack;
                this.PrimaryText = this.Current.primaryButton == null ? RuleAppSettings.Instance.PrimaryName : this.Current.primaryButton.Btnname;
                this.PrimaryColor = this.Current.primaryButton == null ? RuleAppSettings.Instance.PrimaryColor : this.Current.primaryButton.color;
            }
        }


        /// <summary>
        /// GetProperties returns every public property, inherited ones included, so the view is
        /// told to re-read each of them by name.
        /// </summary>
        protected void OnPropertyChangedAll()
        {
            foreach (var propInfo in typeof(MainWindowVersionViewModel).GetProperties())
            {
                this.OnPropertyChanged(propInfo.Name);
            }
        }

        public bool Add(NoticeInfo info)
        {
            // New notices go to the end, after the one on screen, so the index of Current stays
            // valid; the first one becomes Current.
            this.Notices.Add(info);
            this.allMsgCount++;
            this.Count = this.Notices.Count;
            // When a notice is already shown, msgIndex and Current stay as they are, and the new
            // notice is reached through Next.
            if (this.Current == null)
            {
                this.msgIndex = this.Notices.Count - 1;
                this.Current = info;
            }
            return true;
        }

        /// <summary>
        /// Requires Current to be non-null; a notice with a null or empty eventID never matches.
        /// </summary>
        private bool NoticeInfoEquals(NoticeInfo info)
        {
            return !string.IsNullOrEmpty(info.eventID) && info.eventID.Equals(this.Current.eventID);
        }
        
        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler<VisibilityEventArgs> OnWindowVisibleChanging = (sender, e) => { };
        
        /// <summary>
        /// The Task argument is not read. Dropping the front notice widens the gap between
        /// allMsgCount and Notices.Count by one, which CountIndex adds to the shown position. The
        /// event then reports Collapsed with a slide time of 0.
        /// </summary>
        private void OnHideComplete(Task t)
        {
            if (this.Notices.Count > 0)
            {
                this.Notices.RemoveAt(0);
                this.Count = this.Notices.Count;
            }

            this.OnWindowVisibleChanging(this, new VisibilityEventArgs(Visibility.Collapsed, 0));
        }
        
        /// <summary>
        /// Carries the visibility the window should move to and the number of seconds the slide
        /// takes.
        /// </summary>
        public class VisibilityEventArgs : EventArgs
        {
            private Visibility _Visibility;
            private float _SlideSeconds;

            public Visibility Visibility
            {
                get { return this._Visibility; }
                set { this._Visibility = value; }
            }

            public float SlideSeconds
            {
                get { return this._SlideSeconds; }
                set { this._SlideSeconds = value; }
            }

            public VisibilityEventArgs(Visibility visibility, float slideSeconds)
            {
                this.Visibility = visibility;
                this.SlideSeconds = slideSeconds;
            }
        }
    }
}
