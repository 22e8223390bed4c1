using System.Threading.Tasks;
using VirtualFile.Interface.File;

namespace VirtualFile.Interface.ResultContext
{
    /// <summary>
    /// The part of a confirmed move or delete that the item reports back (IConfirmationResultContext's
    /// PartialMoveResult and Partialdeletion): the item and its id; null where the platform asks for none.
    /// </summary>
    public class PartialConfirmationResult
    {
        public IFileSystemItem MovedFileSystemItem { get; set; }

        public byte[] MovedItemId { get; set; }

        public IFileSystemItem DeletedFileSystemItem { get; set; }

        public byte[] DeletedItemId { get; set; }

        public virtual Task SetResultAsync() => Task.CompletedTask;
    }
}
