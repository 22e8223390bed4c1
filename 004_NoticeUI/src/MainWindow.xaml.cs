/*
 * The notice popup window receives notices from the hub, places itself in a corner of the primary
 * work area, and slides its content in and out. NewNotice moves each call onto the window's thread
 * and drops it while an animation or a shown notice is in progress. Otherwise it positions the
 * window and hands the notice to the view model. The view model answers with visibility events,
 * which run the slide animations, sound and status-bar changes. It also answers with CurrentPage
 * changes, which swap in the card page for the notice type. IsNowAnimating is shared with the view
 * model as the busy flag.
 */
using NoticeShared;
using Notice1.NoticeConfig;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Media;
using static NoticeUI.MainWindowViewModel;

namespace NoticeUI
{
    public partial class MainWindow : Window, INoticeObserver
    {
        private double WorkAreaWidth;
        private double WorkAreaHeight;
        private double InTop;
        private double InLeft;
        private readonly MainWindowViewModel ViewModel;
        private PageAnimation pageVisitAnimation;
        private PageAnimation pageHideAnimation;

        /// <summary>
        /// 目前的通知視窗（卡片用它關閉）
        /// </summary>
        public static MainWindow WindowInstance { get; private set; }

        private SoundPlayer Player => field ?? new();

        public PageAnimation PageVisitAnimation
        {
            get { return pageVisitAnimation; }
            set { pageVisitAnimation = value; }
        }
        public PageAnimation PageHideAnimation
        {
            get { return pageHideAnimation; }
            set { pageHideAnimation = value; }
        } 

        public MainWindow() 
        {
            InitializeComponent();
            // The static instance points at the most recently constructed window.
            WindowInstance = this;
            
            System.Drawing.Rectangle rectangle = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // If a top-level window with this caption is open, an Escape key press and release are
            // sent to it before the popup is set up.
            IntPtr hwnd = User32.FindWindowByCaption(IntPtr.Zero, "Windows 入力体験");
            if (hwnd != IntPtr.Zero)
            {
                User32.SendMessage(hwnd, User32.WM_KEYDOWN, User32.VK_ESCAPE, 0);
                User32.SendMessage(hwnd, User32.WM_KEYUP, User32.VK_ESCAPE, 0);
            }

            // The existing DataContext is kept when it is already a MainWindowViewModel; otherwise
            // a new one is made for this window and set.
            ViewModel = DataContext as MainWindowViewModel ?? new(this);
            ViewModel.OnWindowVisibleChanging += ViewModel_OnWindowVisibleChangingAsync;
            // Every change of CurrentPage rebuilds the card shown in pageContent.
            ViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(MainWindowViewModel.CurrentPage))
                    ShowCurrentPage();
            };
            DataContext = ViewModel;
        }

        private async void ViewModel_OnWindowVisibleChangingAsync(
            object sender,
            MainWindowViewModel.VisibilityEventArgs e)
        {
            // A hide request slides the window out to its side; the view model hides it afterwards.
            if (e.Visibility != Visibility.Visible)
            {
                await mainWindow.SlideAndFadeOutAsync(ViewModel.Position is InitialPosition.LeftTop or InitialPosition.LeftBottom
                    ? AnimationSlideInDirection.Left : AnimationSlideInDirection.Right, false, e.NoticeInfo?.AnimationDurationSec ?? 0.3f);
                return;
            }
            // SetLocation shows the window and clears IsNowAnimating, so the flag is raised only
            // after it. The flag stays raised until the slide has finished, which makes NewNotice
            // ignore notices in the meantime.
            SetLocation();
            ViewModel.IsNowAnimating = true;
            if (e.NoticeInfo is NoticeInfo noticeInfo)
            {
                if (noticeInfo.PlaySound)
                    Player.Play();
                // The status bar is hidden during the slide and shown afterwards only when
                // StatusBarDisplaySec is nonzero.
                ViewModel.StatusBarVisibility = Visibility.Collapsed;
                ViewModel.CloseButtonVisibility = noticeInfo.CanClose ? Visibility.Visible : Visibility.Collapsed;
                // Right-hand start positions slide in from the right and left-hand ones from the
                // left. Top and bottom positions use the same direction as their side.
                switch (noticeInfo.NoticeUIPosision)
                {
                    case NoticeInfo.NoticeUIStartPosition.RightBottom:
                        await mainWindow.SlideAndFadeInAsync(AnimationSlideInDirection.Right, e.IsFirst, noticeInfo.AnimationDurationSec);
                        break;

                    case NoticeInfo.NoticeUIStartPosition.LeftBottom:
                        await mainWindow.SlideAndFadeInAsync(AnimationSlideInDirection.Left, e.IsFirst, noticeInfo.AnimationDurationSec);
                        break;
                    case NoticeInfo.NoticeUIStartPosition.RightTop:
                        await mainWindow.SlideAndFadeInAsync(AnimationSlideInDirection.Right, e.IsFirst, noticeInfo.AnimationDurationSec);
                        break;
                    case NoticeInfo.NoticeUIStartPosition.LeftTop:
                        await mainWindow.SlideAndFadeInAsync(AnimationSlideInDirection.Left, e.IsFirst, noticeInfo.AnimationDurationSec);
                        break;
                    default:
                        break;
                }
                if (noticeInfo.StatusBarDisplaySec != 0)
                    ViewModel.StatusBarVisibility = Visibility.Visible;
            }
            else if(e.NoticeCore is NoticeCore noticeCore)
            {
                // A NoticeCore slides in with the Top direction, using its Length both as the
                // duration in seconds and as the offset. A nonzero Length therefore makes the
                // final wait a fixed 1000 ms.
                await mainWindow.SlideAndFadeInAsync(AnimationSlideInDirection.Top, e.IsFirst, noticeCore.Length, size: noticeCore.Length);
            }
            
            // A Remaining of -1 hides the window right after the entrance finishes.
            if (ViewModel.Remaining is -1)
            {
                this.Hide();
            }
            ViewModel.IsNowAnimating = false;
        }

        private void SetLocation()
        {
            WorkAreaWidth = SystemParameters.WorkArea.Width;
            WorkAreaHeight = SystemParameters.WorkArea.Height;
            if (ViewModel.ChangeSize is not null)
            {
                // ChangeSize wraps to 0 when it reaches the number of ResizeMode values, which is
                // four. So 4 becomes 0 and Size becomes 0.0, while 2 passes through as 2.0.
                if(ViewModel.ChangeSize == Enum.GetValues(typeof(ResizeMode)).Length)
                {
                    ViewModel.ChangeSize = 0;
                }
                ViewModel.Size = (double)ViewModel.ChangeSize;
            }
            // Show runs with manual sizing and then sizing to content is switched on. Left and Top
            // are computed afterwards from ActualWidth and ActualHeight.
            this.SizeToContent = SizeToContent.Manual;
            base.Show();
            ViewModel.IsNowAnimating = false;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            if (ViewModel.Position is InitialPosition.LeftTop 
                or InitialPosition.LeftBottom)
            {
                // Left-hand positions place the window at x = 0, the right-hand ones at the right
                // edge of the work area.
                this.Left = .0d;
                InLeft = .0d;
            }
            else
            {
                // A 1920-wide work area and a 400-wide window give Left 1520, which puts the
                // window's right edge on the work area's edge.
                this.Left = WorkAreaWidth - this.ActualWidth;
            }

            if (ViewModel.Position is InitialPosition.LeftTop 
                or InitialPosition.RightTop)
            {
                this.Top = .0d;
                InTop = .0d;
            }
            else
            {
                // Likewise, a 1040-high work area and a 200-high window give Top 840.
                this.Top = WorkAreaHeight - this.ActualHeight;
            }
        }

        public void NewNotice(NoticeInfo noticeInfo)
        {
            // The hub calls from its pipe thread; the window is used on its own thread.
            if (!Dispatcher.CheckAccess())
            {
                // Invoke blocks the calling thread until the notice has been handled on the
                // window's thread.
                Dispatcher.Invoke(() => NewNotice(noticeInfo));
                return;
            }
            // A notice that arrives while IsNowAnimating or IsShowItself is set is dropped, not
            // queued.
            if (ViewModel.IsNowAnimating || ViewModel.IsShowItself)
            {
                return;
            }
            SetLocation();
            ViewModel.NewNotice(noticeInfo);
        }

        /// <summary>
        /// 卡片按下按鈕後：同關閉鈕，回覆主程序關閉，滑出並隱藏視窗
        /// </summary>
        public void NoticeCloseAnimation()
        {
            // Passes null as the command parameter.
            ViewModel.CloseCommand.Execute(null);
        }

        /// <summary>
        /// 依目前通知的類型換上卡片（MessagePageHelpers）
        /// </summary>
        private void ShowCurrentPage()
        {
            var info = ViewModel.Current;
            object pageViewModel = ViewModel.CurrentPage switch
            {
                MessageType.Action => new ActionPageViewModel(info, "NoticeUI.Resource.Default.png"),
                MessageType.Promotion => new PromotionPageViewModel(info),
                MessageType.Todo => new TodoPageViewModel(info),
                _ => null,
            };
            pageContent.Content = ViewModel.CurrentPage.ToBasePage(pageViewModel);
        }
    }
}
