using System;

namespace SuperBrowserShared
{
    /// <summary>
    /// Log events of BaseConfig.Log: plain messages, messages meant for the user, and exceptions.
    /// Each Write raises its event for the handlers attached at start-up.
    /// </summary>
    public class BaseLog
    {
        public event Action<string> LogEvent;
        public event Action<string> LogUIEvent;
        public event Action<Exception> LogExceptionEvent;

        public void Write(string message)
        {
            LogEvent?.Invoke(message);
        }

        public void WriteUI(string message)
        {
            LogUIEvent?.Invoke(message);
        }

        public void WriteException(Exception exception)
        {
            LogExceptionEvent?.Invoke(exception);
        }
    }
}
