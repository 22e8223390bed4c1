using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VirtualFile.Windows.Local
{
    /// <summary>
    /// A FileSystemWatcher whose events are queued and raised one at a time, in order, on a worker task, so
    /// handlers never run on the watcher's thread nor overlap.
    /// </summary>
    public class FileSystemWatcherQueued : IDisposable
    {
        private readonly FileSystemWatcher watcher;
        /// <summary>
        /// Unbounded, so a slow handler lets events pile up instead of blocking the watcher's
        /// thread.
        /// </summary>
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Task worker;

        public event FileSystemEventHandler Created;
        public event FileSystemEventHandler Changed;
        public event FileSystemEventHandler Deleted;
        public event RenamedEventHandler Renamed;
        public event ErrorEventHandler Error;

        public FileSystemWatcherQueued(string path, string filter)
        {
            watcher = new FileSystemWatcher(path, filter);
            // The event field is read when the action runs, so handlers added after an event was
            // queued still receive it.
            watcher.Created += (s, e) => Enqueue(() => Created?.Invoke(this, e));
            watcher.Changed += (s, e) => Enqueue(() => Changed?.Invoke(this, e));
            watcher.Deleted += (s, e) => Enqueue(() => Deleted?.Invoke(this, e));
            watcher.Renamed += (s, e) => Enqueue(() => Renamed?.Invoke(this, e));
            watcher.Error += (s, e) => Enqueue(() => Error?.Invoke(this, e));
            // LongRunning gives the loop its own thread, since it blocks for the object's whole
            // life.
            worker = Task.Factory.StartNew(Run, TaskCreationOptions.LongRunning);
        }

        public NotifyFilters NotifyFilter { get => watcher.NotifyFilter; set => watcher.NotifyFilter = value; }

        public bool IncludeSubdirectories { get => watcher.IncludeSubdirectories; set => watcher.IncludeSubdirectories = value; }

        public bool EnableRaisingEvents { get => watcher.EnableRaisingEvents; set => watcher.EnableRaisingEvents = value; }

        public void Start() => EnableRaisingEvents = true;

        public void Stop() => EnableRaisingEvents = false;

        private void Enqueue(Action raise)
        {
            // Events that arrive after Dispose has completed adding are dropped.
            if (!queue.IsAddingCompleted)
                queue.Add(raise);
        }

        private void Run()
        {
            // Runs until CompleteAdding, and ends only once the queued actions are drained.
            foreach (var raise in queue.GetConsumingEnumerable())
            {
                try
                {
                    raise();
                }
                catch (Exception ex)
                {
                    // A failing handler must not stop the queue; it is reported through Error.
                    try { Error?.Invoke(this, new ErrorEventArgs(ex)); } catch { }
                }
            }
        }

        public void Dispose()
        {
            // The watcher is stopped before the queue is closed, so no new events arrive while it
            // closes.
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
            queue.CompleteAdding();
            // Waits at most five seconds. After that, Dispose returns while the worker may still
            // be running handlers.
            worker.Wait(TimeSpan.FromSeconds(5));
        }
    }
}
