using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NoticeShared;

namespace NoticeUI
{
    /// <summary>
    /// 活動卡片的檢視模型；沒有圖示時用內嵌的預設圖（resName）
    /// </summary>
    public class ActionPageViewModel : BasePageViewModel
    {
        public NoticeInfo Info { get; }
        public ImageSource Icon { get; }
        public ICommand PrimaryCommand { get; }
        public ICommand SecondaryCommand { get; }

        public ActionPageViewModel(NoticeInfo info, string resName)
        {
            // Icon is set only in the constructor, so it raises no change notification.
            Info = info;
            // The buttons' callbacks go back to the main program as the other replies do (MessageDataModel JSON).
            PrimaryCommand = new RelayCommand(() => NoticeModel.Send(info.GetPrimaryCallback()));
            SecondaryCommand = new RelayCommand(() => NoticeModel.Send(info.GetSecondaryCallback()));
            // resName is looked up in this assembly's manifest resources. If the name is missing
            // the stream is null and Icon stays null.
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
            if (stream != null)
                Icon = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }
    }
}
