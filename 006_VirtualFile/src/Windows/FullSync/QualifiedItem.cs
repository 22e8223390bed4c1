using System.IO;

namespace VirtualFile.Windows.FullSync
{
    /// <summary>
    /// A document and what happened to it.
    /// </summary>
    public class QualifiedItem
    {
        public WatcherChangeTypes ChangeType { get; set; }

        public string DocumentPath { get; set; }
    }
}
