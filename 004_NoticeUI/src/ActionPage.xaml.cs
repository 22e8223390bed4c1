/*
 * Code-behind for the action page. It builds the page's XAML for a given view model and gives the
 * primary and secondary buttons hover and press feedback by swapping their background brush on
 * mouse events. Each color is a Colors value turned into a brush by the shared ToBrush extension.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NoticeShared;

namespace NoticeUI {
    /// <summary>
    /// Interaction logic for ActionPage.xaml
    /// </summary>
    public partial class ActionPage : BasePage {

        /// <summary>
        /// Leaves InitializeComponent uncalled, so the page's XAML content is not built on this
        /// path.
        /// </summary>
        public ActionPage() {}

        /// <summary>
        /// The view model goes to BasePage as the DataContext; the buttons bind its commands.
        /// </summary>
        public ActionPage(ActionPageViewModel viewModel) : base(viewModel) {
            InitializeComponent();
        }

        /// <summary>
        /// The primary button is DarkOrange when the pointer is away, Orange on hover and Yellow
        /// while pressed. On release it goes back to Orange because the pointer is still over the
        /// button.
        /// </summary>
        private void PrimaryButton_MouseDown(object sender, MouseButtonEventArgs e) {
            primaryButton.Background = Colors.Yellow.ToBrush();
        }
        private void PrimaryButton_MouseUp(object sender, MouseButtonEventArgs e) {
            primaryButton.Background = Colors.Orange.ToBrush();
        }
        private void PrimaryButton_MouseLeave(object sender, MouseEventArgs e) {
            primaryButton.Background = Colors.DarkOrange.ToBrush();
        }
        private void PrimaryButton_MouseEnter(object sender, MouseEventArgs e) {
            primaryButton.Background = Colors.Orange.ToBrush();
        }


        /// <summary>
        /// The secondary handlers recolor the sender rather than a named field, so one set of
        /// handlers can serve any number of buttons. Their cycle is LightGray, then WhiteSmoke on
        /// hover, then Silver while pressed.
        /// </summary>
        private void SecondaryButton_MouseDown(object sender, MouseButtonEventArgs e) {
            ((Button)sender).Background = Colors.Silver.ToBrush();
        }
        private void SecondaryButton_MouseUp(object sender, MouseButtonEventArgs e) {
            ((Button)sender).Background = Colors.WhiteSmoke.ToBrush();
        }
        private void SecondaryButton_MouseLeave(object sender, MouseEventArgs e) {
            ((Button)sender).Background = Colors.LightGray.ToBrush();
        }
        private void SecondaryButton_MouseEnter(object sender, MouseEventArgs e) {
            ((Button)sender).Background = Colors.WhiteSmoke.ToBrush();
        }
    }
}
