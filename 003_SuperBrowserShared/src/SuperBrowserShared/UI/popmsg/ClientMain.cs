using SuperBrowserShared.Native;

namespace SuperBrowserShared.UI.popmsg
{
    public static class ClientMain
    {
        /// <summary>
        /// Closes the loading popup.
        /// </summary>
        public static void ClearWindowLoading()
        {
            NativeIMP.OpenLoading?.Close();
        }

        /// <summary>
        /// The terminal's assets changed (net control switched on): reload the company config.
        /// </summary>
        public static void OnAssetChange()
        {
            SuperBrowserShared.Model.UserModel.GetCompanyConfig(false);
        }
    }
}
