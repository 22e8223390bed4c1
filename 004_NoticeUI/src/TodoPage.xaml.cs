using System.Windows.Controls;
using NoticeShared;
using System.Windows;
using System.Runtime.CompilerServices;

namespace NoticeUI
{
    /// <summary>
    /// TodoPage.xaml 的交互逻辑
    /// </summary>
    public partial class TodoPage : BasePage
    {
        /// <summary>
        /// The parameterless constructor lets XAML and the designer create the page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TodoPage()
        {
        }

        /// <summary>
        /// The view model goes to BasePage, which takes it for every page type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TodoPage(TodoPageViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
