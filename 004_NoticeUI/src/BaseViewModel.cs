using System.ComponentModel;

namespace NoticeUI
{
    /// <summary>
    /// 檢視模型的基底：屬性變更通知
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// propertyName must match the bound property exactly. Nothing is raised when there are no
        /// listeners.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
