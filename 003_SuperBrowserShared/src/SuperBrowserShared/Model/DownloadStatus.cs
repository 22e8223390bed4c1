namespace SuperBrowserShared.Model
{
    public enum DownloadStatus
    {
        PENDING,
        DOWNLOADING,
        COMPLETED,
        FAILED,
        STOP,
    }
}
