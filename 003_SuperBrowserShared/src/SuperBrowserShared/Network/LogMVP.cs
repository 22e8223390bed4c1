namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Log of the to-do uploads; SensitiveLog holds addresses, form data and answers.
    /// </summary>
    public class LogMVP
    {
        private static readonly LogMVP instance = new LogMVP();

        public static LogMVP I()
        {
            return instance;
        }

        public void Debug(string msg)
        {
            BaseConfig.Log.Write(msg);
        }

        public void SensitiveLog(string msg)
        {
            BaseConfig.Log.Write(msg);
        }
    }
}
