using System.Windows;
using NoticeUI.NoticeUIViewModel;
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
        /// <summary>
        /// Plays the notice sound, exposed as a private property.
        /// </summary>
        private SoundPlayer Player
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return null;
            }
        }

        /// <summary>
        /// The show and hide animations are public and settable so a caller can swap them.
        /// </summary>
        public PageAnimation PageVisitAnimation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return default(PageAnimation);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
            }
        }
        public PageAnimation PageHideAnimation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return default(PageAnimation);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
            }
        }

        /// <summary>
        /// The work-area size and the in-screen position are kept as fields so placement and
        /// animations share one set of values.
        /// </summary>
        private double WorkAreaWidth;
        private double WorkAreaHeight;
        private double InTop;
        private double InLeft;
        private readonly MainWindowVersionViewModel ViewModel = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
		public MainWindowVersion()
        {
        }

        /// <summary>
        /// As an async void event handler, any exception it throws never reaches the code that
        /// raised the event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private async void ViewModel_OnWindowVisibleChangingAsync(object sender, MainWindowVersionViewModel.VisibilityEventArgs e)
        {
        }

        private PageAnimation pageVisitAnimation;
        private PageAnimation pageHideAnimation;
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLocation()
        {
        }

        /// <summary>
        /// Entry point of INoticeObserver, through which each incoming notice reaches this window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void NewNotice(NoticeInfo noticeInfo)
        {
        }
    }
}
