using System;
using VirtualFile.Interface.OperationContext;

namespace VirtualFile.Interface
{
    /// <summary>
    /// The one logger shape of the engine. The other call styles (Info/Error, LogDebug, LogInformation,
    /// LogFormat) are extension methods over these members, see <see cref="LoggerExtensions"/>.
    /// </summary>
    public interface ILogger
    {
        void LogError(string message, string sourcePath = null, string targetPath = null, Exception ex = null, IOperationContext operationContext = null);

        void LogMessage(string message, string sourcePath = null, string targetPath = null, IOperationContext operationContext = null);

        /// <summary>
        /// True when administrator-level lock traces are wanted.
        /// </summary>
        bool IsAdminLogEnabled { get; }

        /// <summary>
        /// Name of the component that writes, put in front of method names in traces.
        /// </summary>
        string Tag { get; }
    }
}
