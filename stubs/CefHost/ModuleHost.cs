// Stand-in for the embedded browser (CEF) host that the client's pages run in. It renders nothing:
// it registers the JS-callable modules (SuperBrowserShared.Modules) by name and calls a module's
// [NativeMethod] as a page's script would, by module and method name with the arguments as a JSON
// array, handing in a Promise that records how the call settled. It also records the JS callbacks
// the modules call, and passes messages from a remote browser to its page's listener (PageMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Modules;

namespace CefHost
{
    public class ModuleHost : IJSCallback, IRemoteBrowser
    {
        private readonly Dictionary<string, BaseNativeModule> modules = new Dictionary<string, BaseNativeModule>();

        public readonly CEFApp App = new CEFApp();

        /// <summary>The page's JS callbacks that modules called: name and data.</summary>
        public readonly List<KeyValuePair<string, JObject>> JSCallbacks = new List<KeyValuePair<string, JObject>>();

        /// <summary>The page's listener for messages from a remote browser.</summary>
        public Action<JObject, IPromise> PageMessage { get; set; }

        /// <summary>Registers the module under its Name (its class name when Name is empty).</summary>
        public void Register(BaseNativeModule module)
        {
            module.Callback = this;
            module.CEFApp = App;
            modules[string.IsNullOrEmpty(module.Name) ? module.GetType().Name : module.Name] = module;
        }

        /// <summary>Registers one instance of every module class of the assembly.</summary>
        public void RegisterAll(Assembly assembly)
        {
            Type[] types;
            // The assembly also holds WPF views, whose types don't load where WPF is missing (Mono): skip those.
            try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
            foreach (Type type in types.Where(t => t != null && t.IsSubclassOf(typeof(BaseNativeModule)) && !t.IsAbstract))
                Register((BaseNativeModule)Activator.CreateInstance(type));
        }

        /// <summary>
        /// Calls module.method with the JSON array's items for its parameters in order (the promise
        /// takes the IPromise one). A value the method returns resolves the promise; a missing module
        /// or method, an argument of the wrong type or a throw rejects it.
        /// </summary>
        public Promise Call(string module, string method, string jsonArgs)
        {
            var promise = new Promise();
            try
            {
                BaseNativeModule target = modules[module];
                JArray args = JArray.Parse(jsonArgs);
                // Of overloads, the one taking as many arguments (besides the promise) as the page sent.
                MethodInfo info = target.GetType().GetMethods().Where(m => m.Name == method && m.IsDefined(typeof(NativeMethodAttribute)))
                    .OrderBy(m => m.GetParameters().Count(p => p.ParameterType != typeof(IPromise)) == args.Count ? 0 : 1).First();
                ParameterInfo[] parameters = info.GetParameters();
                var values = new object[parameters.Length];
                int next = 0;
                for (int i = 0; i < parameters.Length; i++)
                    values[i] = parameters[i].ParameterType == typeof(IPromise) ? promise
                        : next < args.Count ? args[next++].ToObject(parameters[i].ParameterType)
                        : parameters[i].HasDefaultValue ? parameters[i].DefaultValue
                        : throw new ArgumentException("missing argument " + parameters[i].Name);
                object result = info.Invoke(target, values);
                if (info.ReturnType != typeof(void))
                    promise.Resolve(result);
            }
            catch (Exception ex)
            {
                promise.Reject((ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message);
            }
            return promise;
        }

        public void CallJSCallback(string name, JObject data, IPromise promise)
        {
            lock (JSCallbacks)
                JSCallbacks.Add(new KeyValuePair<string, JObject>(name, data));
        }

        public void OnMessageReceived(JObject data, IPromise promise)
        {
            PageMessage?.Invoke(data, promise);
        }
    }

    /// <summary>
    /// A page's promise: the first Resolve or Reject settles it.
    /// </summary>
    public class Promise : IPromise
    {
        private readonly ManualResetEventSlim settled = new ManualResetEventSlim();

        public JToken Value { get; private set; }
        public int Code { get; private set; }
        public string Error { get; private set; }

        public void Resolve(object value)
        {
            Settle(() => Value = value == null ? JValue.CreateNull() : JToken.FromObject(value));
        }

        public void Reject(string message)
        {
            Reject(0, message);
        }

        public void Reject(int code, string message)
        {
            Settle(() => (Code, Error) = (code, message ?? ""));
        }

        /// <summary>Waits for the promise to settle; false when it did not within the time.</summary>
        public bool Wait(int milliseconds = 10000)
        {
            return settled.Wait(milliseconds);
        }

        private void Settle(Action set)
        {
            lock (settled)
            {
                if (settled.IsSet)
                    return;
                set();
                settled.Set();
            }
        }
    }
}
