using System;

namespace SuperBrowserShared
{
    /// <summary>
    /// One computer-use session: when it began, how long it ran, when it ended and its state.
    /// </summary>
    public class ComputerUseTimeItem
    {
        public enum Status
        {
            InUse
        }

        public DateTime LoginTime { get; set; }

        public TimeSpan RunTime { get; set; }

        public DateTime LogoutTime { get; set; }

        public Status CurrentStaus { get; set; }
    }
}
