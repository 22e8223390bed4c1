using SuperBrowserShared.Native;
using WinSuperBrowserShared.NamedPipe;

namespace SuperBrowserShared.Util
{
    public static class PipeFactory
    {
        /// <summary>
        /// Each call makes a new client, owned by the caller.
        /// </summary>
        public static INamePipe CreateNamedPipeClient()
        {
            return new NamePipeHelper();
        }
    }
}
