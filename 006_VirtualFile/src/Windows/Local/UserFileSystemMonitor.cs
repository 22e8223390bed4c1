/*
 * Watches a directory tree, or one file through its parent directory, and for each created or
 * changed item calls the engine, then sets the placeholder's sync status from the engine's result.
 * Each handler first drops events that arrive after disposal or whose item no longer exists. The
 * USN stored on the placeholder is read before the engine call and written back when the call
 * fails, so a failed push keeps the previous value. Dispose and the two event handlers share the
 * isdispose flag.
 */
namespace VirtualFile.Windows.Local
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Helper;
    using Interface;
    using Interface.File;
    using Placeholder;

    /// <summary>
    /// Class which implements the monitoring of the user file system
    /// </summary>
    internal class UserFileSystemMonitor : IDisposable
    {
        // delay dispose operation
        private readonly FileSystemWatcherQueued queue;

        // Engine
        private readonly Engines.Engine engine;

        // logger
        private readonly ILogger logger;

        private bool isdispose;

        internal UserFileSystemMonitor(string path, Engines.Engine engine, ILogger logger)
        {
            // A directory path is watched for every name; any other path is taken as a file, so
            // its parent is watched with the file name as filter, e.g. C:\a\b.txt watches C:\a for
            // b.txt.
            var filter = Directory.Exists(path) ? "*.*" : Path.GetFileName(path);

            this.queue = new FileSystemWatcherQueued(Directory.Exists(path) ? path : Path.GetDirectoryName(path), filter);
            // One event at a time; a failing one is reported through Error.
            this.queue.Created += (s, e) => this.OnCreate(s, e).Wait();
            this.queue.Changed += (s, e) => this.OnChanged(s, e).Wait();
            this.queue.Error += this.OnError;
            this.queue.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Attributes | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            this.queue.IncludeSubdirectories = true;
            this.queue.EnableRaisingEvents = true;

            this.engine = engine;
            this.logger = logger;
            this.isdispose = false;
        }

        /// <summary>
        /// This method turns event delivery off and GetEnableRaisingEvents turns it back on,
        /// despite their names.
        /// </summary>
        public void SetEnableRaisingEvents()
        {
            this.queue.EnableRaisingEvents = false;
        }

        public void GetEnableRaisingEvents()
        {
            this.queue.EnableRaisingEvents = true;
        }

        private async Task OnCreate(object obj, FileSystemEventArgs e)
        {
            // Events queued before Dispose can still arrive; they are dropped once disposed, and so are
            // those of an item that is gone again.
            if (this.isdispose || !FileHelper.Exists(e.FullPath))
            {
                return;
            }

            var changedItemInfo = FileSystemItemLocalMetadata.CreateChangedItemAsync(e.FullPath);

            var placeholderItem = new PlaceholderItem(e.FullPath);

            // A missing USN is read as 0, and 0 is never written back below, since there is no
            // earlier value to restore.
            var oldUsn = (UInt32)(placeholderItem[PlaceholderFile.UsnPropertyName] ?? 0u);

            // Create and push to provider
            bool outcome = await this.engine.CreateAsync(e.FullPath);

            // If the operation is cancelled, then restore the value
            if (!outcome && oldUsn > 0)
            {
                this.logger.LogDebug(new PlaceHolderLocalException("Restore previous value of usn."));

                placeholderItem[PlaceholderFile.UsnPropertyName] = oldUsn;

                this.logger.LogDebug("Previous usn = {0}.", oldUsn);
            }

            // A true outcome marks the item in sync and a false one out of sync; only the create
            // path asks for an icon refresh.
            var inSync = (bool?)outcome;

            placeholderItem.UpdateSyncStatus(inSync, refreshIcon: true);
        }

        private async Task OnChanged(object obj, FileSystemEventArgs e)
        {
            if (this.isdispose || !FileHelper.Exists(e.FullPath))
            {
                return;
            }

            var placeholderItem = new PlaceholderItem(e.FullPath);

            // Only files go through the synchronization wait; a directory goes straight to the USN
            // and engine steps.
            if ((placeholderItem.Attributes & FileAttributes.Directory) == 0)
            {
                var placeholderFile = new PlaceholderFile(e.FullPath);

                // Each round cancels the pending operation and pads the round to about one second:
                // if Cancel takes 300 ms the delay is 700 ms, and if it takes over 1000 ms
                // Math.Max clamps the delay to 0.
                while (placeholderFile.TestForSynchronizationRequirements())
                {
                    // Adjust thread timeout dynamically
                    var start = DateTimeOffset.UtcNow;

                    placeholderFile.Cancel(UnityWrapper.NtStatus.STATUS_DEVICE_NOT_CONNECTED);

                    await Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, 1000 - (DateTimeOffset.UtcNow - start).TotalMilliseconds)));
                }
            }

            var oldUsn = (UInt32)(placeholderItem[PlaceholderFile.UsnPropertyName] ?? 0u);

            // The item is marked not in sync while the engine runs; the final status is set from
            // its outcome below.
            placeholderItem.UpdateSyncStatus(false);

            // Update and push to provider
            bool outcome = await this.engine.UpdateAsync(e.FullPath);

            // If the operation is cancelled, then restore the value
            if (!outcome && oldUsn > 0)
            {
                this.logger.LogDebug(new PlaceHolderLocalException("Restore previous value of usn."));

                placeholderItem[PlaceholderFile.UsnPropertyName] = oldUsn;

                this.logger.LogDebug("Previous usn = {0}.", oldUsn);
            }

            var inSync = (bool?)outcome;

            placeholderItem.UpdateSyncStatus(inSync);
        }

        private void OnError(object obj, ErrorEventArgs e)
        {
            this.logger.LogDebug(e.GetException(), e.GetException().Message);
        }

        public void Dispose()
        {
            if (this.isdispose)
            {
                return;
            }

            // The Created and Changed lambdas stay attached, so events still queued reach the
            // handlers and are dropped by the isdispose check.
            this.queue.Error -= this.OnError;

            this.queue.Dispose();

            // The flag is set only after the queue is disposed; a second Dispose then returns at
            // the check above.
            this.isdispose = true;
        }
    }
}
