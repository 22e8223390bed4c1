/*
 * Workbench favorites model that builds on StoreFavoriteModel, overriding its server sync calls
 * and browser lifecycle hooks. It also acts as an IUserObserver, which ties user login and logout
 * events to the favorites. When a logout is about to happen, OnPreLogout clears the browser's
 * favorites through ClearBrowserFavorite.
 */
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Favorite
{
    public class WorkbenchFavoriteModel : StoreFavoriteModel, IUserObserver
    {
        public WorkbenchFavoriteModel()
        {

        }

        /// <summary>
        /// Flag for the plugin event state, stored per model object.
        /// </summary>
        bool isEnablePulginEvent;

        private void LoadGuestFavorite()
        {

        }

        private void SaveGuestFavorite()
        {

        }

        public override JArray GetFavoriteFromServer()
        {
            return null;
        }

        public override bool UpdateToNet(JArray array)
        {
            return true;
        }

        public override bool DeleteToNet(JArray ids)
        {
            return true;
        }

        /// <summary>
        /// Each favorite event carries the browserId, the int duplicate value, the item id and its
        /// JSON data, as the base model's signature defines.
        /// </summary>
        public override void OnCreateFavorite(string browserId, int duplicate, string id, JObject data)
        {

        }

        public override void OnCreateFavoriteFinished(string browserId, int duplicate)
        {

        }
        public override void OnDeleteFavorite(string browserId, int duplicate, string id, JObject data)
        {

        }

        public override void OnUpdateFavorite(string browserId, int duplicate, string id, JObject data)
        {

        }

        public override void OnMoveFavorite(string browserId, int duplicate, string id, JObject data)
        {
        }

        public void OnLogin(JObject result)
        {
        }

        private void SetBookmarkCanEditStatus(bool can_edit = false)
        {
        }

        public void OnLogout(string userId, string type, string msg)
        {
        }

        /// <summary>
        /// Clears the favorites held for the browser without using userId or info.
        /// </summary>
        public void OnPreLogout(string userId, string info)
        {
            ClearBrowserFavorite();
        }

        private void ClearBrowserFavorite()
        {
 
        }

        /// <summary>
        /// The timeout is in milliseconds and defaults to 0 when a caller leaves it out.
        /// </summary>
        private void SyncAllUserFavorite(int millisecondsTimeout = 0)
        {

        }

        public override void OnBrowserStart()
        {

        }

        public override void OnBrowserDispose()
        {

        }

    }
}
