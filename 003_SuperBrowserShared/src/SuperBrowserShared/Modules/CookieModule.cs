/*
 * Sets and removes cookies in the locally saved cookie file through one StoreCookiesModel. Both
 * methods reject a cookie without a name, then load the saved list and keep only entries that
 * differ from it in name or domain. SetCookies appends the new cookie to that list before saving
 * it, and RemoveCookites hands the list without it to RemoveCookies.
 */
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Cookies;
using SuperBrowserShared.Native;

namespace SuperBrowserShared.Modules
{
    public class CookieModule : BaseNativeModule
    {
        public override string Name
        {
            get { return ""; }
        }

        [NativeMethod]
        //设置cookie
        public void SetCookies(JObject cookie, IPromise promise)
        {
            // Checking here keeps Others from comparing against a missing name.
            if (cookie?["name"] == null) { promise.Reject("cookie has no name"); return; }
            JArray cookies = Others(cookie);
            cookies.Add(cookie);
            promise.Resolve(store.SetCookie(cookies));
        }

        /// <summary>
        /// One store per module instance; Others reads its CookiePath, so both methods work on the
        /// same file.
        /// </summary>
        private readonly StoreCookiesModel store = new StoreCookiesModel(null);

        // 本地保存的cookie中, 名字和域名都与cookie不同的那些
        private JArray Others(JObject cookie)
        {
            string text = StreamUtils.LoadFromFile(store.CookiePath);
            // Empty or null text counts as no saved cookies; any other text must parse as a JSON
            // array, or JArray.Parse throws.
            JArray saved = string.IsNullOrEmpty(text) ? new JArray() : JArray.Parse(text);
            // An entry is dropped only when both name and domain match. With saved {a, x.com} and
            // {a, y.com} and cookie {a, x.com}, only {a, y.com} is kept.
            return new JArray(saved.Where(c => (string)c["name"] != (string)cookie["name"] || (string)c["domain"] != (string)cookie["domain"]));
        }


        [NativeMethod]
        public void RemoveCookites(JObject cookie, IPromise promise)
        {
            if (cookie?["name"] == null) { promise.Reject("cookie has no name"); return; }
            // The matching cookie is left out of the list passed to RemoveCookies.
            promise.Resolve(store.RemoveCookies(Others(cookie)));
        }
    }

}
