using SuperBrowserShared.Model;

namespace ZalteVo.Http
{
    public static class LApiRequest
    {
        /// <summary>The signed-in account of the API requests (the client's login, UserModel).</summary>
        public static class TokenManager
        {
            public static string LoginUserName()
            {
                return UserModel.UserName;
            }
        }
    }
}
