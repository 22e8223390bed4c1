namespace NoticeUI {
    /// <summary>
    /// Interaction logic for NoMessagePage.xaml
    /// </summary>
    public partial class NoMessagePage : BasePage {

        /// <summary>
        /// Shown for MessageType.None and any type without a dedicated page.
        /// </summary>
        public NoMessagePage() {
            InitializeComponent();
        }
    }
}
