using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NoticeShared;

namespace NoticeUI {
    /// <summary>
    /// Interaction logic for PromotionPage.xaml
    /// </summary>
    public partial class PromotionPage : BasePage {

        /// <summary>
        /// Parameterless constructor builds no XAML content, so the title field stays null.
        /// </summary>
        public PromotionPage() {}
        /// <summary>
        /// The view model goes to BasePage as the DataContext.
        /// </summary>
        public PromotionPage(PromotionPageViewModel viewModel) : base(viewModel) {
            InitializeComponent();
        }
    }
}
