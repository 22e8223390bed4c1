using System.Threading.Tasks;
using VirtualFile.Interface.OperationContext;

namespace VirtualFile.Interface
{
    /// <summary>
    /// Changes of the user file system at one path sent to the remote storage.
    /// </summary>
    public interface IClientNotificationsWindows : ILock
    {
        Task CreateAsync();

        Task UpdateAsync(IOperationContext operationContext = null);
    }
}
