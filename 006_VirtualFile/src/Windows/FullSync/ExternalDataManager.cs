using System;
using System.Collections.Concurrent;
using VirtualFile.Interface;

namespace VirtualFile.Windows.FullSync
{
    /// <summary>
    /// Data kept beside the items of one sync root (e.g. the lock state of a remote item), by item path.
    /// </summary>
    public class ExternalDataManager
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> roots =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

        private readonly ConcurrentDictionary<string, object> items;
        private readonly ILogger logger;

        public ExternalDataManager(string userFileSystemPath, ILogger logger = null)
        {
            this.items = roots.GetOrAdd(userFileSystemPath ?? string.Empty, _ => new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase));
            this.logger = logger;
        }

        /// <summary>
        /// The value kept for the item, when it is a T; else default.
        /// </summary>
        public T Get<T>(string itemPath)
        {
            return items.TryGetValue(itemPath, out var value) && value is T t ? t : default;
        }

        /// <summary>
        /// Keeps the value for the item; null forgets it.
        /// </summary>
        public void Set(string itemPath, object value)
        {
            if (value == null)
                items.TryRemove(itemPath, out _);
            else
                items[itemPath] = value;
        }
    }
}
