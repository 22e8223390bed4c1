/*
 * Exposes a data-transfer request's optional file offset and length, both starting at 0, and its
 * file size. Each value is read from a private field through its getter.
 */
namespace VirtualFile.Windows.Context
{
    internal partial class TransferDataOperationContext : WindowsOperationContext, VirtualFile.Interface.OperationContext.ITransferDataOperationContext
    {
        private long optionalFileOffset = 0;
        private long optionalLength = 0;
        private long fileSize;

        public long OptionalFileOffset {
            get {
                return this.optionalFileOffset;
            }
            private set {
            }
        }
        public long OptionalLength {
            get {
                return this.optionalLength;
            }
            private set {
            }
        }
        public long FileSize {
            get {
                return this.fileSize;
            }
            set {
            }
        }
    }
}
