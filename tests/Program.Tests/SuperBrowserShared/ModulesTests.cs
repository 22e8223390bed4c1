using System;
using System.IO;
using System.Linq;
using CefHost;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Native;
using SuperBrowserShared;
using SuperBrowserShared.Modules;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The modules are called through the browser host stand-in (stubs/CefHost) as a page calls them:
    // module and method name, the arguments as a JSON array, and a promise that records the result.
    public abstract class ModuleCallTests : IDisposable
    {
        protected readonly ModuleHost host = new ModuleHost();
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own folder, and Dispose
        /// removes it with everything in it.
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "modules_" + Guid.NewGuid().ToString("N"));

        public ModuleCallTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        protected Promise Call(string module, string method, string args)
        {
            Promise promise = host.Call(module, method, args);
            Assert.True(promise.Wait());
            return promise;
        }
    }

    public class ModulesTests : ModuleCallTests
    {
        [Fact]
        public void ToDoModule_QueuesAToDoAndHandsItsItemsOutForUpload()
        {
            // The to-do state is static; Reset drops what earlier tests queued.
            ToDoModule.Reset();
            host.Register(new ToDoModule());
            Call("ToDoModule", "CreateToDo", "[{\"browser_id\":\"b1\",\"upload_id\":\"u1\",\"title\":\"Shop\",\"url\":\"https://shop.example\",\"screenshot_url\":\"/tmp/s.png\"}]");

            Assert.Equal(1, (int)JObject.Parse((string)Call("ToDoModule", "GetToDoCount", "[]").Value)["count"]);
            // One to-do yields two items: first the screenshot, then the page item, whose
            // file_path is itself a JSON object with the url.
            var shot = JObject.Parse((string)JObject.Parse((string)Call("ToDoModule", "GetToDoInfo", "[{}]").Value)["info"]);
            Assert.True((bool)shot["is_screenshot"]);
            var item = JObject.Parse((string)JObject.Parse((string)Call("ToDoModule", "GetToDoInfo", "[{}]").Value)["info"]);
            Assert.Equal("https://shop.example", (string)JObject.Parse((string)item["file_path"])["url"]);
            // The upload_id appears escaped because it sits inside a JSON string. A second upload
            // with the same id answers error_code 404.
            Assert.Contains("\\\"upload_id\\\":\\\"u1\\\"", (string)Call("ToDoModule", "UploadFile", "[{\"upload_id\":\"u1\"}]").Value);
            Assert.Equal(404, (int)JObject.Parse((string)Call("ToDoModule", "UploadFile", "[{\"upload_id\":\"u1\"}]").Value)["error_code"]);
            // An argument that isn't an object is reported as an error.
            Assert.NotNull(Call("ToDoModule", "CreateToDo", "[\"not an object\"]").Error);
        }

        [Fact]
        public void ContainerModule_StartsAndQuitsTheStoreOnThePagesUrl()
        {
            host.Register(new ContainerModule());

            host.Call("ContainerModule", "GarlaTra", "[\"https://store.example/1\"]");
            // The store's state is read from the static ApplicationModel.
            Assert.True(Drarotec.Testify.iPSWeb.CJE.Container.Model.ApplicationModel.Running);
            Assert.Equal("https://store.example/1", Drarotec.Testify.iPSWeb.CJE.Container.Model.ApplicationModel.Url);
            host.Call("ContainerModule", "CloseContainer", "[]");
            Assert.False(Drarotec.Testify.iPSWeb.CJE.Container.Model.ApplicationModel.Running);
        }

        [Fact]
        public void RemoteBrowserIPC_RelaysToTheChildsPageAndBackToThePromise()
        {
            // The child's page echoes "text" back. The answer has to travel back to the promise of
            // the parent's call.
            var child = new ModuleHost { PageMessage = (data, promise) => promise.Resolve(new JObject { { "echo", data["text"] } }) };
            host.App.RemoteChild = child;
            host.Register(new RemoteBrowserIPC());

            Assert.Equal("hi", (string)Call("RemoteBrowserIPC", "SendToApp", "[{\"text\":\"hi\"}]").Value["echo"]);
        }
    }
}
