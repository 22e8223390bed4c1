using System.Windows.Controls;

namespace NoticeUI
{
    /// <summary>
    /// 卡片頁面的基底；帶入的檢視模型作為 DataContext
    /// </summary>
    public class BasePage : UserControl
    {
        /// <summary>
        /// Without a view model, DataContext stays unset and is inherited from the parent.
        /// </summary>
        public BasePage()
        {
        }

        public BasePage(BasePageViewModel viewModel)
        {
            DataContext = viewModel;
        }
    }
}
