using System;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// Where the remote's items report what went wrong (FileReadErrorLogEntry, FileETagDoesNotMatchLogEntry):
    /// the process log (stdout, as the engine's Logger).
    /// </summary>
    public static class LogManager
    {
        public static void Add(object entry)
        {
            // Each entry formats itself through ToString.
            Console.WriteLine($"[{DateTime.Now}] {entry}");
        }
    }

    public class FileReadErrorLogEntry
    {
        private readonly string text;

        public FileReadErrorLogEntry(string itemPath, long offset, long length, object item, string message)
        {
            // With offset 100 and length 50, the text reads 100+50. A null item gives an empty
            // type name.
            text = $"{item?.GetType().Name} read {itemPath} at {offset}+{length}: {message}";
        }

        public override string ToString() => text;
    }

    public class FileETagDoesNotMatchLogEntry
    {
        private readonly string text;

        public FileETagDoesNotMatchLogEntry(string itemPath, string etag, string localEtag, object item)
        {
            // A missing local ETag prints as the word null.
            text = $"{item?.GetType().Name} {itemPath}: ETag {etag} does not match {localEtag ?? "null"}";
        }

        public override string ToString() => text;
    }
}
