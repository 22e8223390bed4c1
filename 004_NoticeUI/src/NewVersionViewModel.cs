/*
 * Builds the display state for a new-version notice from a NoticeInfo. The constructor maps
 * info.Content onto a private three-line shape and fills each line's text with a matching
 * visibility flag. It takes the button label and callback from info.Callback. The button's command
 * runs Invoke, which records a click and then starts the main window's close animation. Malformed
 * content instead shows a warning box and closes the main window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NoticeShared;

namespace NoticeUI
{
    public class NewVersionViewModel : BasePageViewModel
    {
        public static NewVersionViewModel Instance { get; }

        #region Private Fields

        private String title;
        private String line1;
        private String line2;
        private String line3;
        /// <summary>
        /// Each LineNShow flag pairs with LineN: it is Visible when the line has text and Collapsed
        /// otherwise, so an empty line takes no layout space.
        /// </summary>
        private Visibility line1Show;
        private Visibility line2Show;
        private Visibility line3Show;
        private String nextText;
        private String primaryColor;
        private String primaryText;
        private ICommand primaryCommand;

        #endregion

        #region Public Properties

        public String Title
        {
            get { return title; }
            set { title = value; }
        }
        public String Line1
        {
            get { return line1; }
            set { line1 = value; }
        }
        public String Line2
        {
            get { return line2; }
            set { line2 = value; }
        }

        public String Line3
        {
            get { return line3; }
            set { line3 = value; }
        }
        public Visibility Line1Show
        {
            get { return line1Show; }
            set { line1Show = value; }
        }
        public Visibility Line2Show
        {
            get { return line2Show; }
            set { line2Show = value; }
        }

        public Visibility Line3Show
        {
            get { return line3Show; }
            set { line3Show = value; }
        }
        public string NextText
        {
            get { return nextText; }
            set { nextText = value; }
        }
        public String PrimaryColor
        {
            get { return primaryColor; }
            set { primaryColor = value; }
        }
        public String PrimaryText
        {
            get { return primaryText; }
            set { primaryText = value; }
        }
        /// <summary>
        /// Get-only, so it can be assigned only in a constructor; the NoticeInfo constructor sets
        /// it from info.Callback.Value.
        /// </summary>
        public String PrimaryCallback { get; }
        public ICommand PrimaryCommand
        {
            get { return primaryCommand; }
            set { primaryCommand = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Leaves every property at its default, including a null PrimaryCommand.
        /// </summary>
        public NewVersionViewModel()
        {

        }

        public NewVersionViewModel(NoticeInfo info)
        {
            PrimaryCommand = new RelayCommand(new Action(Invoke));
            ContentInfo content = new ContentInfo();
            try
            {
                // Serializing info.Content and reading it back maps whatever object it holds onto
                // ContentInfo by key name; any key absent from the content leaves that field null.
                content = Newtonsoft.Json.JsonConvert.DeserializeObject<ContentInfo>(Newtonsoft.Json.JsonConvert.SerializeObject(info.Content));
            }
            catch (Newtonsoft.Json.JsonSerializationException ex)
            {
                // Only a JsonSerializationException reaches this point: a warning box is shown,
                // the main window is closed, and the constructor returns with the display
                // properties still unset.
                System.Windows.MessageBox.Show("内容配置不正确", "警告");
                MainWindow.WindowInstance.Close();
                return;
            }
            // Title repeats Line1; a missing Line1 key leaves the field null, which gives an empty
            // title and hides the line.
            content = content ?? new ContentInfo();
            Title = Convert.ToString(content.Line1);
            // Convert.ToString turns a null field into an empty string, so the length test is safe
            // for a missing key; e.g. Line1 "Update ready" gives Visible, and a missing Line1
            // gives "" and Collapsed.
            if (Convert.ToString(content.Line1).Length > 0)
            {
                Line1 = content.Line1.ToString();
                Line1Show = Visibility.Visible;
            }
            else
            {
                Line1 = "";
                Line1Show = Visibility.Collapsed;
            }
            if (Convert.ToString(content.Line2).Length > 0)
            {
                Line2 = content.Line2.ToString();
                Line2Show = Visibility.Visible;
            }
            else
            {
                Line2 = "";
                Line2Show = Visibility.Collapsed;
            }
            if (Convert.ToString(content.Line3).Length > 0)
            {
                Line3 = content.Line3.ToString();
                Line3Show = Visibility.Visible;
            }
            else
            {
                Line3 = "";
                Line3Show = Visibility.Collapsed;
            }
            PrimaryText = info.Callback.Label.ToString();
            // The accent colour resource is kept in its string form for binding.
            PrimaryColor = Application.Current.Resources["AccentColor"].ToString();
            PrimaryCallback = info.Callback.Value.ToString();
        }

        #endregion

        #region Private Methods
        private void Invoke()
        {
            // The click is recorded before the close animation starts; this page passes 5 as the
            // second argument.
            OperateFuncAction.Instance.TrackClick(0, 5);
            MainWindow.WindowInstance.NoticeCloseAnimation();
        }
        #endregion

        #region Private Class

        private class ContentInfo
        {
            /// <summary>
            /// Typed as Object so any JSON value type deserializes; the constructor turns each one
            /// into text.
            /// </summary>
            public Object Line1;
            public Object Line2;
            public Object Line3;
        }
        #endregion
    }
}
