/*
 * Bindable text state for the loading window: titles, progress text, two image paths and two
 * visibility words. Every property setter stores the value and then raises PropertyChanged with
 * the property's own name, so bound controls refresh. Loading writes these properties through
 * SetProcess, SetMessage and its Loaded handler.
 */
using System.ComponentModel;

namespace LoadingUI
{
    public class ViewModel : INotifyPropertyChanged
    {
        public ViewModel()
        {
            // These run after the field initializers, so the sample texts replace the empty
            // defaults; process is set through its field, which raises no notification.
            process = "100%";
            OneRow = "大标题";
            label = "小标题";
            LabelMsg = "附加详细信息";
        }


        // 下面属性用到了事件通知机制，解释起来太长，可以参考msdn http://msdn.microsoft.com/zh-cn/library/Ff729728.aspx
        string onerow = string.Empty;
        string process = string.Empty;
        string label = string.Empty;
        string labelmsg = string.Empty;
        string imaget = string.Empty;
        string imagev = string.Empty;
        string imagetv = string.Empty;
        string imagevv = string.Empty;

        /// <summary>
        /// 加载图片
        /// </summary>
        public string ImageT
        {
            get { return imaget; }
            // Every setter raises PropertyChanged, even when the new value equals the old one.
            set
            {
                imaget = value;
                RaisePropertyChanged("ImageT");
            }
        }

        /// <summary>
        /// Holds "Visible" or "Hidden", which Loading.SetImage always sets opposite to ImageVV.
        /// </summary>
        public string ImageTV
        {
            get { return imagetv; }
            set
            {
                imagetv = value;
                RaisePropertyChanged("ImageTV");
            }
        }

        /// <summary>
        /// 进度图片
        /// </summary>
        public string ImageV
        {
            get { return imagev; }
            set
            {
                imagev = value;
                RaisePropertyChanged("ImageV");
            }
        }

        public string ImageVV
        {
            get { return imagevv; }
            set
            {
                imagevv = value;
                RaisePropertyChanged("ImageVV");
            }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public string Process
        {
            get { return process; }
            set
            {
                process = value;
                RaisePropertyChanged("Process");
            }
        }

        /// <summary>
        /// 小标题
        /// </summary>
        public string Label
        {
            get { return label; }
            set
            {
                label = value;
                RaisePropertyChanged("Label");
            }
        }

        /// <summary>
        /// 附加详细信息
        /// </summary>
        public string LabelMsg
        {
            get { return labelmsg; }
            set
            {
                labelmsg = value;
                RaisePropertyChanged("LabelMsg");
            }
        }

        /// <summary>
        /// 大标题
        /// </summary>
        public string OneRow
        {
            get { return onerow; }
            set
            {
                onerow = value;
                RaisePropertyChanged("OneRow");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first stops a handler that another thread removes between the
            // null check and the call from causing a NullReferenceException.
            var d = PropertyChanged;
            if (d != null)
                d(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
