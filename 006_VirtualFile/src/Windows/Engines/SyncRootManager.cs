using System;
using System.Collections.Generic;

namespace VirtualFile.Windows.Engines
{
    internal static class SyncRootManager
    {
        /// <summary>
        /// Paths whose placeholder is older than the remote item: their next data or dehydrate request is
        /// refused once (lock the set to use it).
        /// </summary>
        internal static readonly HashSet<string> NodesOutOfSync = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }
}
