using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Favorite
{
    /// <summary>
    /// A store's favorites: the server side (get, update, delete) and the browser's favorite events.
    /// </summary>
    public abstract class StoreFavoriteModel
    {
        public abstract JArray GetFavoriteFromServer();

        public abstract bool UpdateToNet(JArray array);

        public abstract bool DeleteToNet(JArray ids);

        public abstract void OnCreateFavorite(string browserId, int duplicate, string id, JObject data);

        public abstract void OnCreateFavoriteFinished(string browserId, int duplicate);

        public abstract void OnDeleteFavorite(string browserId, int duplicate, string id, JObject data);

        public abstract void OnUpdateFavorite(string browserId, int duplicate, string id, JObject data);

        public abstract void OnMoveFavorite(string browserId, int duplicate, string id, JObject data);

        public abstract void OnBrowserStart();

        public abstract void OnBrowserDispose();
    }
}
