using System.Linq;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// Keys of IOperationContext.Items that the remote's items read and write.
    /// </summary>
    public static class VirtualFileManager
    {
        public const string InternalItemPathLogKey = "ItemPath";
        public const string InternalOffsetLogKey = "Offset";
        public const string InternalLengthLogKey = "Length";
        public const string InternalIsLocalFileStreamValidKey = "IsLocalFileStreamValid";

        /// <summary>
        /// An item of Items as T.
        /// </summary>
        public static T As<T>(this object value) => value is T t ? t : default(T);

        /// <summary>
        /// The server address of a path under the remote root ("/a/b.txt"), each name escaped.
        /// </summary>
        public static string MakeAbsolute(this string itemPath, string remoteRootPath) =>
            remoteRootPath.TrimEnd('/') + string.Concat(itemPath.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries).Select(n => "/" + System.Uri.EscapeDataString(n)));
    }
}
