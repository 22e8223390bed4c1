using System;
using System.Windows;
using System.Windows.Input;
using NoticeShared;

namespace NoticeUI
{
    public class TodoPageViewModel : BasePageViewModel
    {
        public static TodoPageViewModel Instance { get; }

        /// <summary>
        /// Set once in the static constructor and appended to every heading that the NoticeInfo
        /// constructor builds.
        /// </summary>
        private static string strHead;

        #region Private Fields
        private String usName;
        private String line1;
        private String line2;
        private String tagBoardColor;
        private String tagBackGroundColor;
        private String tagColor;
        private String tagText;
        private String replay;
        /// <summary>
        /// ReplayMode and NomalMode are always set as opposites, so exactly one of the two layouts
        /// is visible after the constructor finishes normally.
        /// </summary>
        private Visibility replayMode;
        private Visibility nomalMode;
        private Visibility hasTag;
        private String primaryColor;
        private String primaryText;
        private ICommand primaryCommand;

        static TodoPageViewModel()
        {
            strHead = "工作通知";
        }
        #endregion

        #region Public Properties
        public String UsName
        {
            get { return usName; }
            set { usName = value; }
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
        public String TagBoardColor
        {
            get { return tagBoardColor; }
            set { tagBoardColor = value; }
        }
        public String TagBackGroundColor
        {
            get { return tagBackGroundColor; }
            set { tagBackGroundColor = value; }
        }
        public String TagColor
        {
            get { return tagColor; }
            set { tagColor = value; }
        }
        public String TagText
        {
            get { return tagText; }
            set { tagText = value; }
        }
        public String Replay
        {
            get { return replay; }
            set { replay = value; }
        }
        public Visibility ReplayMode
        {
            get { return replayMode; }
            set { replayMode = value; }
        }
        public Visibility NomalMode
        {
            get { return nomalMode; }
            set { nomalMode = value; }
        }
        public Visibility HasTag
        {
            get { return hasTag; }
            set { hasTag = value; }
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
        /// Get-only; it is set only in the NoticeInfo constructor, from info.Callback.Value.
        /// </summary>
        public String PrimaryCallback { get; }
        public ICommand PrimaryCommand
        {
            get { return primaryCommand; }
            set { primaryCommand = value; }
        }
        #endregion

        #region Public Methods
        public TodoPageViewModel()
        {

        }

        public TodoPageViewModel(NoticeInfo info)
        {
            PrimaryCommand = new RelayCommand(new Action(Invoke));
            TodoInfo todo = new TodoInfo();
            try
            {
                todo = Newtonsoft.Json.JsonConvert.DeserializeObject<TodoInfo>(Newtonsoft.Json.JsonConvert.SerializeObject(info.Content));
            }
            catch (Newtonsoft.Json.JsonSerializationException ex)
            {
                // Reached only for a JsonSerializationException: the constructor shows a warning,
                // closes the main window and returns before any property is set.
                System.Windows.MessageBox.Show("内容配置不正确", "警告");
                MainWindow.WindowInstance.Close();
                return;
            }
            // Example: a UsName of "Sam" gives "Sam " followed by strHead, with a single space
            // between them.
            UsName = todo.UsName.ToString() + " " + strHead;
            Line1 = todo.Line1.ToString();
            Line2 = todo.Line2.ToString();
            // Each of these fields may be missing from the content; a missing (null) field
            // becomes an empty string.
            TagBoardColor = Convert.ToString(todo.TagBoardColor);
            TagBackGroundColor = Convert.ToString(todo.TagBackGroundColor);
            TagColor = Convert.ToString(todo.TagColor);
            TagText = Convert.ToString(todo.TagText);
            // A missing or empty Replay selects the normal layout; any non-empty value, e.g.
            // "Noted", selects the reply layout and is shown as Replay.
            if (Convert.ToString(todo.Replay).Length > 0)
            {
                Replay = todo.Replay.ToString();
                ReplayMode = Visibility.Visible;   
                NomalMode = Visibility.Collapsed;
            }
            else
            {
                Replay ="";
                ReplayMode = Visibility.Collapsed;  
                NomalMode = Visibility.Visible;
            }
            // TagText cannot be null here because Convert.ToString has already turned a missing
            // value into "", so the tag shows only when it has text.
            HasTag = TagText.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            PrimaryText = info.Callback.Label.ToString();
            PrimaryColor = Application.Current.Resources["AccentColor"].ToString();
            PrimaryCallback = info.Callback.Value.ToString(); 
        }

        #endregion
    
        #region Private Methods
        private void Invoke()
        {
            // Records the click, passing 3 as the second argument for this page, before starting
            // the close animation.
            OperateFuncAction.Instance.TrackClick(0, 3);
            MainWindow.WindowInstance.NoticeCloseAnimation();
        }
        #endregion

        #region Private Class

        private class TodoInfo
        {
            /// <summary>
            /// Object fields accept any JSON value type; the constructor turns each one into text
            /// with ToString or Convert.ToString.
            /// </summary>
            public Object UsName;
            public Object Line1;
            public Object TagText;
            public Object TagBoardColor;
            public Object TagBackGroundColor;
            public Object TagColor;
            public Object Line2;
            public Object Replay;
        }
        #endregion
    }
}
