namespace VirtualFile.Windows.Context
{
    /// <summary>
    /// Exposes the source path of a completed move. The setter discards the value.
    /// </summary>
    internal partial class MoveCompletionContext : WindowsOperationContext, VirtualFile.Interface.OperationContext.IMoveCompletionContext
    {
        private string sourcePath;
        public string SourcePath {
            get {
                return this.sourcePath;
            }
            private set {
            }
        }
    }
}
