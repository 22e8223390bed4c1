using System;
using VirtualFile.Interface.OperationContext;

namespace VirtualFile
{
    /// <summary>
    /// Error logger signature: the component, the text, the paths involved, the exception and the
    /// operation context.
    /// </summary>
    public delegate void WriteError(string componentName, string message, string sourcePath, string targetPath, Exception ex, IOperationContext operationContext);
}
