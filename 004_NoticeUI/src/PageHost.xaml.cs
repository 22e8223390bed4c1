/*
 * Hosts the page for one notice inside a MessageWindow and switches pages through the CurrentPage
 * dependency property. Setting CurrentPage runs a coercion callback that builds the page for that
 * message type and hands it CurrentData. The callback then moves the shown page from NewPage into
 * OldPage and puts the new page in NewPage. Each built page gets an action: the risk, procedure
 * and course pages collapse OldPage through it, while the feedback page closes the window. After a
 * swap, the application object is told which action ran, if it implements ICallbackObserver.
 * CurrentData must be set before CurrentPage, since the page's DataContext is copied once at swap
 * time.
 */
using NoticeShared;
using System.Windows;
using System.Windows.Controls;

namespace NoticeUI
{
    /// <summary>
    /// 承载页面
    /// </summary>
    public partial class PageHost : UserControl
    {
        /// <summary>
        /// Shared by all hosts, and null when the running App does not implement ICallbackObserver,
        /// which the null-conditional call below allows for.
        /// </summary>
        static readonly ICallbackObserver CallbackObserver;
        /// <summary>
        /// 当前页面依赖属性
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty;
        /// <summary>
        /// 当前页面数据的依赖属性
        /// </summary>
        public static readonly DependencyProperty CurrentDataProperty;
        /// <summary>
        /// 当前页面
        /// </summary>
        public MessageType CurrentPage
        {
            get
            {
                return (MessageType)base.GetValue(CurrentPageProperty);
            }
            set
            {
                base.SetValue(CurrentPageProperty, value);
            }
        }

        /// <summary>
        /// 当前数据
        /// </summary>
        public NoticeInfo CurrentData
        {
            get
            {
                return (NoticeInfo)base.GetValue(CurrentDataProperty);
            }
            set
            {
                base.SetValue(CurrentDataProperty, value);
            }
        }
        public PageHost()
        {
            this.InitializeComponent();

        }

        static PageHost()
        {
            // The third metadata argument is a coercion callback, so the value
            // CurrentPagePropertyChanged returns becomes the stored CurrentPage; the default
            // NoMessage builds no page.
            CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(MessageType), typeof(PageHost),
                new UIPropertyMetadata(MessageType.NoMessage, null, CurrentPagePropertyChanged));

            CurrentDataProperty = DependencyProperty.Register("CurrentData", typeof(NoticeInfo), typeof(PageHost),
               new UIPropertyMetadata());
            CallbackObserver = ((App)Application.Current) as ICallbackObserver;
        }

        /// <summary>
        /// Returns the value to keep. Message types with no page return early without swapping or
        /// notifying the observer.
        /// </summary>
        private static object CurrentPagePropertyChanged(object d, object value)
        {
            MessageType messageType = (MessageType)value;
            PageHost root = d as PageHost;
            // Captures the OldPage frame itself, not its content, so a page's action later
            // collapses whatever OldPage holds at that time.
            var oldPageFrame = root.OldPage;
            // Pages are only built and swapped when the host sits in a MessageWindow.
            if (Window.GetWindow(root) is MessageWindow msgWindow)
            {
                ContentControl newPageFrame;
                string actionType = string.Empty;
                switch (messageType)
                {
                    case MessageType.Risk:
                        newPageFrame = new RiskStatement(() =>
                        {
                            oldPageFrame.Visibility = Visibility.Collapsed;
                        });
                        actionType = "Risk";
                        break;
                    case MessageType.Procedure:
                        newPageFrame = new Procedure(() =>
                        {
                            oldPageFrame.Visibility = Visibility.Collapsed;
                        });
                        actionType = "Procedure";
                        break;
                    case MessageType.Education:
                        newPageFrame = new Course(() =>
                        {
                            oldPageFrame.Visibility = Visibility.Collapsed;
                        });
                        actionType = "Education";
                        break;
                    case MessageType.Feedback:
                        // Feedback closes the whole window instead of hiding the old page, and
                        // leaves actionType empty, so the observer receives an empty action name.
                        newPageFrame = new FeedBack(()=> {
                            msgWindow.Close();
                        });
                        break;
                    default:
                        return messageType;
                }

                if (newPageFrame != null)
                {
                    // The feedback page keeps its own DataContext rather than the notice data.
                    if (!(newPageFrame is FeedBack))
                    {
                        newPageFrame.DataContext = root.CurrentData;
                    }
                    // NewPage is cleared before its content goes to OldPage because a WPF element
                    // can have only one parent, and assigning it to OldPage first would throw.
                    // OldPage's visibility is not changed here; the new page's action collapses
                    // it.
                    var previousPage = root.NewPage.Content;
                    root.NewPage.Content = null;
                    root.OldPage.Content = previousPage;
                    root.NewPage.Content = newPageFrame;
                    root.NewPage.Visibility = Visibility.Visible;
                }
                // Reports success for every page that was built, Feedback included.
                CallbackObserver?.NotifyCallBack(actionType, result: true);
            }
            return value;
        }
    }
}
