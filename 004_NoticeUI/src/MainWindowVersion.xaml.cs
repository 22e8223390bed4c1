/*
 * Implements a notice observer window that binds to its own view model and reacts to that view
 * model's visibility events. NewNotice places the window at the bottom-right of the work area on
 * the window's dispatcher and then passes the notice to the view model. The visibility event
 * either slides the window in from the right with a sound or slides it out to the right.
 */
using System.Windows;
using NoticeShared;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Media;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace NoticeUI
{
    /// <summary>
    /// MainWindowVersion.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowVersion : Window, INoticeObserver
    {
        private SoundPlayer Player
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                // Each access creates a new SoundPlayer, so nothing is kept between plays.
                return new SoundPlayer();
            }
        }

        public PageAnimation PageVisitAnimation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return pageVisitAnimation;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                pageVisitAnimation = value;
            }
        }
        public PageAnimation PageHideAnimation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return pageHideAnimation;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                pageHideAnimation = value;
            }
        }

        private double WorkAreaWidth;
        private double WorkAreaHeight;
        private double InTop;
        private double InLeft;
        private readonly MainWindowVersionViewModel ViewModel;
        [MethodImpl(MethodImplOptions.NoInlining)]
		public MainWindowVersion()
        {
            InitializeComponent();
            ViewModel = new MainWindowVersionViewModel(this);
            // This handler is the only code here that animates the window in or out.
            ViewModel.OnWindowVisibleChanging += ViewModel_OnWindowVisibleChangingAsync;
            DataContext = ViewModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private async void ViewModel_OnWindowVisibleChangingAsync(object sender, MainWindowVersionViewModel.VisibilityEventArgs e)
        {
            // Hidden and Collapsed both take the slide-out path.
            if (e.Visibility != Visibility.Visible)
            {
                // 滑出到右邊後收起視窗
                await this.SlideAndFadeOutAsync(AnimationSlideInDirection.Right, false, e.SlideSeconds);
                return;
            }
            // The window is positioned before the slide-in starts.
            SetLocation();
            Player.Play();
            await this.SlideAndFadeInAsync(AnimationSlideInDirection.Right, true, e.SlideSeconds);
        }

        private PageAnimation pageVisitAnimation;
        private PageAnimation pageHideAnimation;
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLocation()
        {
            // 顯示後放在工作區右下角
            WorkAreaWidth = SystemParameters.WorkArea.Width;
            WorkAreaHeight = SystemParameters.WorkArea.Height;
            // Show runs before ActualWidth and ActualHeight are read, because they stay 0 until
            // the window has been laid out. For example, a 1920×1040 work area and a 360×200
            // window give Left 1560 and Top 840.
            base.Show();
            InLeft = WorkAreaWidth - this.ActualWidth;
            InTop = WorkAreaHeight - this.ActualHeight;
            this.Left = InLeft;
            this.Top = InTop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void NewNotice(NoticeInfo noticeInfo)
        {
            // 視窗在自己的執行緒上顯示；清單由 ViewModel 在同一執行緒上加入
            Dispatcher.Invoke(SetLocation);
            ViewModel.NewNotice(noticeInfo);
        }
    }
}
