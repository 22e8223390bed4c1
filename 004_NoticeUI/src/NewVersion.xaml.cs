/*
 * Provides the code-behind for a BasePage. Only the constructor that takes a view model passes it
 * to the base and loads the XAML.
 */
using System.Windows.Controls;
using NoticeShared;
using System.Runtime.CompilerServices;

namespace NoticeUI
{
    /// <summary>
    /// NewVersion.xaml 的交互逻辑
    /// </summary>
    public partial class NewVersion : BasePage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NewVersion()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NewVersion(NewVersionViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
