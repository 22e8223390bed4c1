/*
 * Watches a folder of full-content files and forwards each change to an engine, with every watcher
 * event sent through one shared routine. Start brings the engine up before the watcher, so the
 * engine is running before any event can arrive, and Stop reverses that order. Each event runs
 * inside an engine operation scope. It first goes through CreateOrUpdatePermanentContent, then
 * becomes a delete or a create-or-update on the engine, and failures are logged rather than
 * thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Common.Windows;
using VirtualFile.Interface;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.Local;

namespace VirtualFile.Windows.FullSync
{
    /// <summary>
    /// Monitors files in a folder having full contents and pushes changes to the engines as permanent deltas.
    /// </summary>
    public partial class FilteredDocsMonitor : Logger, IDisposable
    {
        private readonly FileSystemWatcherQueued watcher;

        private readonly Engine engine;

        private bool disposedValue;

        public void Start()
        {
            this.engine.Start();
            this.watcher.Start();
        }

        public void Stop()
        {
            this.watcher.Stop();
            this.engine.Stop();
        }

        /// <summary>
        /// All four event kinds share one routine, which decides by change type. The watcher can't
        /// await these async void handlers, so CreateOrUpdateAsync catches every exception itself.
        /// </summary>
        private async void CreatedAsync(object sender, FileSystemEventArgs e)
        {
            await this.CreateOrUpdateAsync(sender, e);
        }

        private async void DeletedAsync(object sender, FileSystemEventArgs e)
        {
            await this.CreateOrUpdateAsync(sender, e);
        }

        private async void ChangedAsync(object sender, FileSystemEventArgs e)
        {
            await this.CreateOrUpdateAsync(sender, e);
        }

        private async void RenamedAsync(object sender, RenamedEventArgs e)
        {
            await this.CreateOrUpdateAsync(sender, e);
        }

        private async Task CreateOrUpdateAsync(object sender, FileSystemEventArgs e)
        {
            using (this.engine.BeginOperationScope())
            {
                try
                {
                    var item = new QualifiedItem()
                    {
                        ChangeType = e.ChangeType,
                        DocumentPath = e.FullPath
                    };
                    var engine = this.engine;
                    // Passes an attempt count of 5 and runs before the engine call.
                    this.CreateOrUpdatePermanentContent(item, engine, attempCount: 5);
                    // Only Deleted goes to DeleteAsync, so a rename reaches the engine as a
                    // create-or-update of the new full path.
                    if (item.ChangeType == WatcherChangeTypes.Deleted)
                    {
                        await engine.DeleteAsync(e.FullPath);
                    }
                    else
                    {
                        await engine.CreateOrUpdateAsync(item.DocumentPath);
                    }
                }
                catch (Exception er)
                {
                    this.LogError("{0} {1} failed.", e.FullPath, e.ChangeType);
                    this.LogError(er.ExtendedMessage());
                }
            }
        }

        private void Error(object sender, ErrorEventArgs e)
        {
            // Watcher errors are only logged here.
            this.LogError(e.GetException().ExtendedMessage());
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Stopping first halts the watcher before it and the engine are disposed.
                    this.Stop();
                    this.watcher.Dispose();
                    this.engine.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
