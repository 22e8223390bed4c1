namespace VirtualFile.Windows.Context
{
    internal partial class MoveCompletionContext
    {
        internal MoveCompletionContext(string oldPath)
        {
            this.sourcePath = oldPath;
            OldPath = oldPath;
        }

        internal string OldPath { get; set; }

        internal string NewPath { get; set; }

        /// <summary>
        /// The move is done: no request stays open for the old path.
        /// </summary>
        internal void Remove()
        {
            ResultContext.EndTransfer(OldPath);
        }
    }
}
