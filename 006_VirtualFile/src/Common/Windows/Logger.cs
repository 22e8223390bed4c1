/*
 * Sends each log call to three places in a fixed order: subscribers of the matching event, an
 * optional wrapped ILogger, and a formatted line on the console. The component name given at
 * construction tags every event call and console line. For errors, any exception message is added
 * to the text before any of the three receives it.
 */
using System;
using VirtualFile.Interface;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Utils;

namespace VirtualFile.Common.Windows
{
    public partial class Logger : ILogger
    {
        public event WriteError writeError;
        public event WriteMessage writeMessage;

        private readonly string componentName;
        /// <summary>
        /// Optional downstream logger. When it is null, forwarding is skipped and only the events
        /// and the console receive the entry.
        /// </summary>
        private ILogger logger;

        public Logger(string componentName)
        {
            this.componentName = componentName;
        }

        public Logger(string componentName, ILogger logger) : this(componentName)
        {
            this.logger = logger;
        }

        public void LogError(string message, string sourcePath = null, string targetPath = null, Exception ex = null
            , IOperationContext operationContext = null)
        {
            var exMessage = ex?.Message;
            // A blank or missing exception message leaves the text unchanged. Otherwise it
            // becomes, for example, "copy failed #Exception: Access denied#", and the events, the
            // inner logger and the console all receive that form.
            if (Strings.IsNotBlank(exMessage))
                message = $"{message} #Exception: {exMessage}#";

            writeError?.Invoke(componentName, message, sourcePath, targetPath, ex, operationContext);
            logger?.LogError(message, sourcePath, targetPath, ex, operationContext);

            LogText(Format(DateTime.Now, componentName, message, sourcePath, "N/A", targetPath));
        }

        public void LogMessage(string message, string sourcePath = null, string targetPath = null
            , IOperationContext operationContext = null)
        {
            writeMessage?.Invoke(componentName, message, sourcePath, targetPath, operationContext);
            logger?.LogMessage(message, sourcePath, targetPath, operationContext);
            LogText(Format(DateTime.Now, componentName, message, sourcePath, "N/A", targetPath));
        }

        private static string Format(object date, object componentName, object message, object sourcePath, object attributes
            , object targetPath)
        {
            // The arguments are placed out of parameter order, giving for example
            // "[date][Sync][N/A](C:\a):done[C:\b]". LogText then adds its own timestamp prefix.
            return string.Format("[{0}][{1}][{2}]({3}):{4}[{5}]", date, componentName, attributes, sourcePath,
                message, targetPath);
        }

        public void LogText(string text)
        {
            Console.WriteLine($"[{DateTime.Now}] {componentName} {text}");
        }
    }
}
