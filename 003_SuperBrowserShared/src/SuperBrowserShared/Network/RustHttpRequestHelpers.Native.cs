using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Entry points of the native HTTP library (not shipped; Instance is null, so nothing binds them here).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr get_messageFun(string data, string method, string url, SecKeyType type, bool uspecial, string headers);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void releaseFun(IntPtr message);

    public partial class RustHttpRequestHelpers
    {
        private static string getJsonString(string[][] headers)
        {
            return JsonConvert.SerializeObject(headers ?? new string[][] { });
        }
    }
}
