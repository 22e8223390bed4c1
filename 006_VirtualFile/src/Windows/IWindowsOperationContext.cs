using System;
using VirtualFile.Interface.OperationContext;

namespace VirtualFile.Windows
{
    /// <summary>
    /// What a Cloud Filter request tells about the item and the process behind it.
    /// </summary>
    public interface IWindowsOperationContext : IOperationContext
    {
        IntPtr ProcessInfo { get; }

        byte PriorityHint { get; }

        byte[] ItemId { get; }

        long FileId { get; }

        long FileSize { get; }
    }
}
