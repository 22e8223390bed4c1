using VirtualFile.Interface.OperationContext;

namespace VirtualFile
{
    /// <summary>
    /// Message logger signature: the component, the text, the paths involved and the operation
    /// context.
    /// </summary>
    public delegate void WriteMessage(string componentName, string message, string sourcePath, string targetPath, IOperationContext operationContext);
}
