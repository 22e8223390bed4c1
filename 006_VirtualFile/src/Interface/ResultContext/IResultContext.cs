using System.Threading.Tasks;

namespace VirtualFile.Interface.ResultContext
{
    /// <summary>
    /// The reply side of a filter request.
    /// </summary>
    public interface IResultContext
    {
        void ReportProgress(long total, long completed);

        void ReportStatus(string message, uint code);

        /// <summary>
        /// Completes the request with success when no other reply was sent.
        /// </summary>
        Task SetResultAsync();
    }
}
