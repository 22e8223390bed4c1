using System.IO;
using System.Runtime.InteropServices;
using VirtualFile.Interface.File;
using VirtualFile.Windows.Placeholder;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows
{
    internal static class PlaceholderCreateExtensions
    {
        /// <summary>
        /// Placeholder create infos for the items, named by their file names. Name and identity stay pinned
        /// for the life of the process (the listing reply reads them after this returns).
        /// </summary>
        internal static unsafe CF_PLACEHOLDER_CREATE_INFO[] CreatePlaceholders(this IFileSystemItem[] items)
        {
            var result = new CF_PLACEHOLDER_CREATE_INFO[items.Length];
            for (var i = 0; i < items.Length; i++)
            {
                var meta = items[i].Meta;
                if (meta.FileIdentity == null)
                    meta.FileIdentity = items[i].FileSystemItemId ?? new byte[0];
                result[i] = PlaceholderItem.CreateNew(meta, out _);
                var name = Path.GetFileName(items[i].FullPath) ?? meta.Name;
                result[i].RelativeFileName = (char*)GCHandle.Alloc((name + "\0").ToCharArray(), GCHandleType.Pinned).AddrOfPinnedObject();
            }
            return result;
        }
    }
}
