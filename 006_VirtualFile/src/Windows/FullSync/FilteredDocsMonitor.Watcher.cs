using System.IO;
using System.Threading;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.Local;

namespace VirtualFile.Windows.FullSync
{
    public partial class FilteredDocsMonitor
    {
        /// <summary>
        /// Watches the folder (and below) and pushes each change to the engine.
        /// </summary>
        public FilteredDocsMonitor(string userFileSystemPath, Engine engine)
            : base(nameof(FilteredDocsMonitor), engine?.logger)
        {
            this.engine = engine;
            this.watcher = new FileSystemWatcherQueued(userFileSystemPath, "*")
            {
                IncludeSubdirectories = true,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.Size
            };
            this.watcher.Created += this.CreatedAsync;
            this.watcher.Changed += this.ChangedAsync;
            this.watcher.Deleted += this.DeletedAsync;
            this.watcher.Renamed += this.RenamedAsync;
            this.watcher.Error += this.Error;
        }

        /// <summary>
        /// Waits, up to attempCount tries, until the document's content is complete: no other process writes
        /// to it any more. A deleted document or a folder needs nothing.
        /// </summary>
        private void CreateOrUpdatePermanentContent(QualifiedItem item, Engine engine, int attempCount)
        {
            if (item.ChangeType == WatcherChangeTypes.Deleted || !System.IO.File.Exists(item.DocumentPath))
                return;
            for (var attempt = 1; attempt <= attempCount; attempt++)
            {
                try
                {
                    using (new FileStream(item.DocumentPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        return;
                }
                catch (IOException) when (attempt < attempCount)
                {
                    Thread.Sleep(100 * attempt);
                }
            }
        }
    }
}
