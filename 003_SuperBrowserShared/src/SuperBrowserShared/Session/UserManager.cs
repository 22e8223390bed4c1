using SuperBrowserShared.Model;

namespace SuperBrowserShared.Session
{
    public static class UserManager
    {
        /// <summary>
        /// Reads UserModel.UserId on each call rather than keeping a copy.
        /// </summary>
        public static string GetUserId()
        {
            return UserModel.UserId;
        }
    }
}
