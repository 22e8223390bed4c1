namespace SuperBrowserShared.Model
{
    public static class Config
    {
        /// <summary>
        /// The prefix of a second derived gateway name; none is set, so only "{link}.{host}" is made.
        /// </summary>
        public static string Tilde = "";

        public static string GetTilde()
        {
            return Tilde;
        }
    }
}
