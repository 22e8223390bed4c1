using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Native;

namespace SuperBrowserShared.Modules
{
    public class CookieModule : BaseNativeModule
    {
        public override string Name
        {
            get { return ""; }
        }

        /// <summary>
        /// The cookie arrives as a JObject, so its fields are not checked at compile time.
        /// </summary>
        [NativeMethod]
        //设置cookie
        public void SetCookies(JObject cookie, IPromise promise)
        {
        }


        /// <summary>
        /// Takes the same JObject shape as SetCookies.
        /// </summary>
        [NativeMethod]
        public void RemoveCookites(JObject cookie, IPromise promise)
        {
        }
    }

}
