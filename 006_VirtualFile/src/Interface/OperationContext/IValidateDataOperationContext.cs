namespace VirtualFile.Interface.OperationContext
{
    public interface IValidateDataOperationContext : IOperationContext
    {
        bool ExplicitHydration { get; }

        ValidatedFile File { get; }
    }
}
