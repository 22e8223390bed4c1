namespace VirtualFile.Windows.Placeholder
{
    public static class UnityWrapper
    {
        /// <summary>
        /// NTSTATUS codes a placeholder request is ended with.
        /// </summary>
        public enum NtStatus : uint
        {
            STATUS_SUCCESS = 0x00000000,
            STATUS_UNSUCCESSFUL = 0xC0000001,
            STATUS_ACCESS_DENIED = 0xC0000022,
            STATUS_DEVICE_NOT_CONNECTED = 0xC000009D,
            STATUS_CLOUD_FILE_REQUEST_CANCELED = 0xC000CF18
        }
    }
}
