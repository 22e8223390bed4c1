namespace SuperBrowserCommonShared.Managers
{
    public static class CryptoManager
    {
        /// <summary>
        /// The app's crypto helper (an outside program) is not part of this build: nothing to unload.
        /// </summary>
        public static void UnloadAppCryptoHelper()
        {
        }
    }
}
