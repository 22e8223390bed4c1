using System.Threading.Tasks;
using VirtualFile.Interface.File;

namespace VirtualFile.Interface
{
    /// <summary>
    /// Changes of the remote storage applied to the user file system at one path.
    /// </summary>
    public interface IServerNotifications
    {
        Task<uint> CreateAsync(IFileSystemItemMetadata[] newItemsInfo);

        Task<bool> UpdateAsync(IFileSystemItemMetadata itemInfo);

        Task<bool> DeleteAsync();

        Task<bool> MoveToAsync(string userFileSystemNewPath);
    }
}
