/*
 * Page model for a promotion notice. Its Title, Content, Image and Callback getters all return
 * null, so only the click command carries behaviour: a click is recorded and the main window's
 * close animation starts.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NoticeShared;

namespace NoticeUI
{
    public class PromotionPageViewModel : BasePageViewModel
    {
        #region Private Fields

        ICommand clickCommand;

        #endregion

        #region Public Properties
        public string Title
        {
            get { return null; }

        }
        public string Content
        {
            get { return null; }

        }
        public string Image
        {
            get { return null; }

        }
        public string Callback
        {
            get { return null; }
        }
        public ICommand ClickCommand
        {
            get { return clickCommand; }
            set { clickCommand = value; }
        }
        #endregion

        #region Public Methods
        public PromotionPageViewModel()
        {

        }

        public PromotionPageViewModel(NoticeInfo info)
        {
            // The click command is created only here, so any other constructor that does not chain
            // to this one leaves it null.
            ClickCommand = new RelayCommand(new Action(Invoke));
        }

        /// <summary>
        /// 設計時用：resName 是預設圖示的內嵌資源名
        /// </summary>
        public PromotionPageViewModel(NoticeInfo info, string resName) : this(info)
        {
        }

        #endregion

        #region Private Methods
        private void Invoke()
        {
            // Same record-then-close order as the other page models, with 6 as the second
            // argument.
            OperateFuncAction.Instance.TrackClick(0, 6);
            MainWindow.WindowInstance.NoticeCloseAnimation();
        }
        #endregion
    }
}
