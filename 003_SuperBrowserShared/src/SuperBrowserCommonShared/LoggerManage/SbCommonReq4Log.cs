namespace SuperBrowserCommonShared.LoggerManage
{
    public static class SbCommonReq4Log
    {
        /// <summary>
        /// The members have implicit values 0 and 1; reordering them changes those values.
        /// </summary>
        public enum UserActionType
        {
            USER_LOGIN,
            USER_LOG_OUT
        }
    }
}
