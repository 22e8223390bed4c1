using System;
using System.Threading.Tasks;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// Makes a client of the WebDAV server of a scope (the engine whose remote root it serves); the caller disposes it.
    /// </summary>
    public static class DavClientHelper
    {
        public static Task<WebDavClient> CreateClientAsync(EngineRemote scope)
        {
            return Task.FromResult(new WebDavClient(new Uri(scope.RemoteRootPath.TrimEnd('/') + "/")));
        }
    }
}
