/*
 * Runs a StoreCookiesModel's cookie file through a save, a remove, a local clear and an upload,
 * all under a new temp SuperBrowserAppInfo.Root.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Cookies;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // shares SuperBrowserAppInfo.Root with the browser manager test
    [Collection("SuperBrowserAppInfo")]
    public class StoreCookiesModelTests
    {
        [Fact]
        public void CookiesAreSavedReadBackReplacedAndCleared()
        {
            // Root is static, so this sets where CookiePath lies for this test.
            SuperBrowserAppInfo.Root = Path.Combine(Path.GetTempPath(), "ck23_" + Guid.NewGuid().ToString("N"));
            var model = new StoreCookiesModel(new Cef_DataProvider());
            var cookies = JArray.Parse("[{\"name\":\"sid\",\"value\":\"a1\",\"domain\":\"shop.example\"},{\"name\":\"lang\",\"value\":\"en\"}]");
            Assert.True(model.SetCookie(cookies));
            // DeepEquals shows that the file holds the array exactly as given.
            Assert.True(JToken.DeepEquals(cookies, JArray.Parse(File.ReadAllText(model.CookiePath))));

            Assert.True(model.RemoveCookies(new JArray(cookies[1])));
            // After RemoveCookies with only the lang cookie, the file's first cookie is lang.
            Assert.Equal("lang", (string)JArray.Parse(File.ReadAllText(model.CookiePath))[0]["name"]);

            StoreCookiesModel.ClearLocal(null);
            // Clearing leaves the file in place but empty.
            Assert.Equal("", File.ReadAllText(model.CookiePath));
            model.UploadCookies(0, "env23", null, null, null, 0, 0);
            // An upload after the clear sends an empty array, which StoreCookieCenter records.
            Assert.Equal("[]", StoreCookieCenter.Uploaded);
        }
    }
}
