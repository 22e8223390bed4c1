namespace VirtualFile.Interface.OperationContext
{
    /// <summary>
    /// The local file a validation is asked for (IValidateDataOperationContext.File): whether its data
    /// changed since the remote copy was written into it.
    /// </summary>
    public class ValidatedFile
    {
        public ValidatedFile(bool changed) { Stream = new StreamState { Changed = changed }; }

        public StreamState Stream { get; }

        public class StreamState
        {
            public bool Changed { get; set; }
        }
    }
}
