namespace VirtualFile.Interface.ResultContext
{
    /// <summary>
    /// Result side of a data fetch; the provider answers through ReturnData.
    /// </summary>
    public interface ITransferDataResultContext : IResultContext
    {
        void ReturnData(byte[] buffer, long offset, long length);
    }
}
