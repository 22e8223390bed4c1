namespace SuperBrowserShared.Network
{
    public static class QuaryUserId
    {
        /// <summary>
        /// Id of the signed-in user (SgUserRecord's user number).
        /// </summary>
        public static string Id => SgUserRecord.I.userNameNo.ToString();
    }
}
