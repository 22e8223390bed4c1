namespace VirtualFile.Interface.OperationContext
{
    public interface ITransferDataOperationContext : IOperationContext
    {
        /// <summary>
        /// All three are long, so files over 2 GB fit.
        /// </summary>
        long OptionalFileOffset { get; }

        long OptionalLength { get; }

        long FileSize { get; }
    }
}
