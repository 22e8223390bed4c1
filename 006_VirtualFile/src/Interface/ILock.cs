using System.Threading.Tasks;
using VirtualFile.Interface.OperationContext;

namespace VirtualFile.Interface
{
    /// <summary>
    /// Locking of one item.
    /// </summary>
    public interface ILock
    {
        /// <summary>
        /// Defaults to LockMode.Manual.
        /// </summary>
        Task LockAsync(LockMode lockMode = LockMode.Manual, IOperationContext operationContext = null);

        /// <summary>
        /// By default a write-blocked file is unlocked as well.
        /// </summary>
        Task UnlockAsync(bool unlockWriteBlockedFile = true, IOperationContext operationContext = null);

        Task<LockMode> GetLockModeAsync(IOperationContext operationContext = null);
    }
}
