namespace NoticeUI
{
    /// <summary>
    /// 卡片頁面檢視模型的基底
    /// </summary>
    public class BasePageViewModel : BaseViewModel
    {
    }
}
