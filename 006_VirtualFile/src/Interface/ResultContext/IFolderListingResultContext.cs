using System.Collections.Generic;
using System.Threading.Tasks;
using VirtualFile.Interface.File;

namespace VirtualFile.Interface.ResultContext
{
    public interface IFolderListingResultContext : IResultContext
    {
        void ReturnChildren(IFileSystemItemMetadata[] aChildrenBlock, long childrenTotalCount);

        /// <summary>
        /// The children reported in parts: each part is kept, and all of them go back (ReturnChildren) with
        /// the total count once the listing is marked final.
        /// </summary>
        Task ReportResult(IEnumerable<IFileSystemItemMetadata> children);

        Task ReportChildrenTotalCount(long childrenTotalCount);

        bool IsFinal { get; set; }
    }
}
