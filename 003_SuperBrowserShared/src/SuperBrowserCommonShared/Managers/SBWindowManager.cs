namespace SuperBrowserCommonShared.Managers
{
    public class SBWindowManager
    {
        private static readonly SBWindowManager instance = new SBWindowManager();

        public static SBWindowManager Instance()
        {
            return instance;
        }

        /// <summary>
        /// Sends the message to the window of that name.
        /// </summary>
        public bool post(string windowName, SBWindowMessage message)
        {
            message.TargetName = windowName;
            return message.Send();
        }
    }
}
