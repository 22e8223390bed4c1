/*
 * Declares a readable, writable and seekable Stream built from an upload's position, file size,
 * length and transfer context, but its members move no data, so Length and Position report zero.
 */
using System.IO;
using VirtualFile.Interface.ResultContext;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// The stream use to upload the file
    /// </summary>
    internal class FileStreamSlice : Stream
    {
        private readonly ITransferDataResultContext transferDataResultContext;

        private byte[] bytes;

        private readonly long length;
        private long position;

        public override bool CanRead => true;

        public override bool CanSeek => true;

        public override bool CanWrite => true;

        public override long Length => length;

        /// <summary>
        /// Setting Position throws the value away, so the field keeps its old value.
        /// </summary>
        public override long Position { get => position; set => _ = value; }

        internal FileStreamSlice(long position, long filesize, long length, ITransferDataResultContext context) { }

        public override void Flush()
        {
        }

        /// <summary>
        /// Returning zero means end of stream, so any copy loop reading this stream stops at once.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => 0;
        public override long Seek(long offset, SeekOrigin origin) => 0;
        public override void SetLength(long value)
        {
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
        }
    }
}
