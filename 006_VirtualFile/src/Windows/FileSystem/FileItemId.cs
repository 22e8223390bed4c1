namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// A ItemId identifier of a File
    /// 16 bytes, 128 bits
    /// 
    /// 0.64 (8 hexa x8) => udpateNumber or 0
    ///
    /// ------------
    /// 64-96 memory address on 32-bit
    /// 64-128 memory address on 64-bit
    /// 96-128 Internal use by RegisterCloudFilesUICallbacksForSyncRoot class
    /// </summary>
    internal partial class FileItemId
    {

        /// <summary>
        /// The 16 bytes described above split into two 64-bit halves: bits 0-64 and bits 64-128.
        /// </summary>
        protected readonly byte[] fileId;
        public readonly ulong number;
        public readonly ulong byteTop;
        public readonly ulong byteButton;


        /// <summary>
        /// The number comes in as a uint although the field is a ulong, so values set through here
        /// never exceed uint.MaxValue.
        /// </summary>
        internal FileItemId(byte[] fileId, uint number)
        {
            this.fileId = fileId;
            this.number = number;
            this.byteTop = fileId != null && fileId.Length >= 8 ? System.BitConverter.ToUInt64(fileId, 0) : 0;
            this.byteButton = fileId != null && fileId.Length >= 16 ? System.BitConverter.ToUInt64(fileId, 8) : 0;
        }
    }
}
