namespace VirtualFile.Interface.OperationContext
{
    public interface IMoveCompletionContext : IOperationContext
    {
        /// <summary>
        /// Adds only SourcePath to the base operation context.
        /// </summary>
        string SourcePath { get; }
    }
}
