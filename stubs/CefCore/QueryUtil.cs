// Stand-in for the client's own page in the browser core, which answers the interactive exit-IP query
// ("verifyip": the exit IP and host name the user confirms) through the wait handle it is given. No such
// page runs here: the query has no rows and the handle is never answered, so the caller's wait times out.
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Handler
{
    public static class QueryUtil
    {
        public static JArray GetInfoForJS(string name, JObject data, JObject proxy = null)
        {
            return new JArray();
        }
    }
}
