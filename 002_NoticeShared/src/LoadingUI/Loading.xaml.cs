/*
 * Hidden window, kept out of the taskbar, whose two public methods rewrite its ViewModel:
 * SetProcess shows a label with a percentage and SetMessage shows one or two lines of text, and
 * each also flips which of two images is marked visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace LoadingUI
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : Window
    {
        readonly ViewModel viewModel;
        public Loading()
        {
            this.InitializeComponent();
            ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
            // The methods below need the XAML DataContext to be a ViewModel; with any other value
            // this is null.
            viewModel = this.DataContext as ViewModel;
        }

        public void SetProcess(string label, int progress)
        {
            viewModel.OneRow = string.Empty;
            viewModel.Label = label;
            viewModel.LabelMsg = string.Empty;
            // For example, progress 45 becomes "45%".
            viewModel.Process = progress.ToString() + '%';
            SetImage(true);
        }

        public void SetMessage(string label, string msg = "")
        {
            // Without detail text the label moves to the single OneRow line, and the two-line
            // fields are cleared.
            if (string.IsNullOrEmpty(msg))
            {
                viewModel.OneRow = label;
                viewModel.Label = string.Empty;
                viewModel.LabelMsg = string.Empty;
            }
            else
            {
                viewModel.OneRow = string.Empty;
                viewModel.Label = label;
                viewModel.LabelMsg = msg;
            }
            viewModel.Process = "";
            SetImage(false);
        }

        private void SetImage(bool process)
        {
            // ImageTV and ImageVV are always set to opposite values: the progress image for
            // SetProcess, the other image for SetMessage.
            if (!process)
            {
                viewModel.ImageTV = "Visible";
                viewModel.ImageVV = "Hidden";
            }
            else
            {
                viewModel.ImageTV = "Hidden";
                viewModel.ImageVV = "Visible";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel.ImageT = "/Resources/urlloading.png";
            viewModel.ImageV = "/Resources/urlloading_p.png";
        }
    }
}
