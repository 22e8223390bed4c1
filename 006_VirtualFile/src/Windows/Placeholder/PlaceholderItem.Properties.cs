using System;
using System.Collections.Concurrent;
using System.IO;

namespace VirtualFile.Windows.Placeholder
{
    public partial class PlaceholderItem : IPlaceholderFile
    {
        /// <summary>
        /// Named properties of placeholders (e.g. the USN), by full path.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> properties =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The sync root the item lies under; null when not given.
        /// </summary>
        public string Root { get; }

        public PlaceholderItem(string userFileSystemPath, string root) : this(userFileSystemPath)
        {
            Root = root;
        }

        /// <summary>
        /// An item that need not exist yet: one to be created by PlaceholderFile.CreateAll, by its path
        /// relative to the folder it is created in.
        /// </summary>
        private protected PlaceholderItem(string path, bool toCreate)
        {
            Path = path;
            if (toCreate)
                pending = new ConcurrentDictionary<string, object>();
        }

        /// <summary>
        /// Properties of an item not created yet; CreateAll stores them under the created item's path.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> pending;

        public DateTime CreationTime { get; set; }

        public DateTime LastAccessTime { get; set; }

        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// Attributes of an item to create.
        /// </summary>
        public FileAttributes FileAttributes { get; set; }

        public long FileSize { get; set; }

        public byte[] ItemId { get; set; }

        string IPlaceholderFile.RelativePath => Path;

        /// <summary>
        /// Attributes of the item on disk.
        /// </summary>
        public FileAttributes Attributes => System.IO.File.GetAttributes(Path);

        /// <summary>
        /// A named property of the placeholder; null when not set.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                var values = pending;
                if (values == null)
                    properties.TryGetValue(Key(Path), out values);
                return values != null && values.TryGetValue(propertyName, out var value) ? value : null;
            }
            set
            {
                var values = pending ?? properties.GetOrAdd(Key(Path), _ => new ConcurrentDictionary<string, object>());
                if (value == null)
                    values.TryRemove(propertyName, out _);
                else
                    values[propertyName] = value;
            }
        }

        /// <summary>
        /// Sets the in-sync state when one is given. The shell icon is refreshed by the filter itself once the
        /// state changes, so refreshIcon asks for nothing more here.
        /// </summary>
        public void UpdateSyncStatus(bool? inSync, bool refreshIcon = false)
        {
            try
            {
                if (inSync.HasValue && IsPlaceholder(Path))
                    SetInSync(inSync.Value);
            }
            catch (System.ComponentModel.Win32Exception) when (!VirtualFile.Helper.FileHelper.Exists(Path))
            {
                // The item went meanwhile: nothing is left to mark.
            }
        }

        internal static string Key(string path) => System.IO.Path.GetFullPath(path);

        /// <summary>
        /// Drops the properties kept for a path and for everything under it.
        /// </summary>
        internal static void ForgetProperties(string path)
        {
            var key = Key(path);
            foreach (var k in properties.Keys)
            {
                if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase)
                    || k.StartsWith(key.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    properties.TryRemove(k, out _);
            }
        }
    }
}
