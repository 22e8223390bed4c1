using System;

namespace VirtualFile.Interface
{
    /// <summary>
    /// The call styles the files use, all written through ILogger.LogMessage and ILogger.LogError.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void Info(this ILogger logger, string message) => logger.LogMessage(message);

        public static void Error(this ILogger logger, string message) => logger.LogError(message);

        public static void LogInformation(this ILogger logger, string method, string message = null) =>
            logger.LogMessage(message == null ? method : $"{method}: {message}");

        public static void LogError(this ILogger logger, string method, Exception ex) => logger.LogError(method, null, null, ex);

        /// <summary>
        /// Formats the message the way string.Format does, e.g. ("{0} {1} failed.", path, type).
        /// </summary>
        public static void LogError(this ILogger logger, string format, params object[] args) =>
            logger.LogError(string.Format(format, args));

        public static void LogDebug(this ILogger logger, object value) =>
            logger.LogMessage($"[Debug] {(value is Exception ex ? ex.ExtendedMessage() : value)}");

        public static void LogDebug(this ILogger logger, string format, params object[] args) =>
            logger.LogMessage("[Debug] " + (args == null || args.Length == 0 ? format : string.Format(format, args)));

        public static void LogDebug(this ILogger logger, Exception ex, string message) =>
            logger.LogMessage($"[Debug] {message} {ex.ExtendedMessage()}");

        /// <summary>
        /// UserAdminInfo entries are dropped unless the logger has admin logging on.
        /// </summary>
        public static void LogFormat(this ILogger logger, string format, LogEntryType type, params object[] args)
        {
            if (type == LogEntryType.UserAdminInfo && !logger.IsAdminLogEnabled)
                return;
            var message = string.Format(format, args);
            if (type == LogEntryType.Error)
                logger.LogError(message);
            else
                logger.LogMessage(message);
        }
    }
}
