using VirtualFile.Windows.Context;

namespace VirtualFile.Windows.Engines
{
    internal static class CreatePlaceholderMonitor
    {
        /// <summary>
        /// True while a listing of the folder is being answered.
        /// </summary>
        internal static bool IsBeingCreated(string path)
        {
            return ResultContext.IsInTransfer(path);
        }
    }
}
