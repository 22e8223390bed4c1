using VirtualFile.Interface.File;

namespace VirtualFile.Interface.ResultContext
{
    public interface IFolderListingResultContext : IResultContext
    {
        void ReturnChildren(IFileSystemItemMetadata[] aChildrenBlock, long childrenTotalCount);
    }
}
