using System.Collections.Generic;
using System.Threading;

namespace VirtualFile.Interface.OperationContext
{
    /// <summary>
    /// What a file system operation carries from the request to its handlers.
    /// </summary>
    public interface IOperationContext
    {
        /// <summary>
        /// Values handed between the steps of one operation.
        /// </summary>
        IDictionary<string, object> Items { get; }

        CancellationToken CancellationToken { get; }
    }
}
