using VirtualFile.Interface;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    public static class TraceExtensions
    {
        /// <summary>
        /// Logs a server call and its answer; a refused call as an error.
        /// </summary>
        public static void WriteServerLine(this ILogger logger, LogMessageBuilder message, ApiLevelTags tag, WebDavResponse response)
        {
            var line = $"{message} [{tag}] {(int)response.StatusCode} {response.Description}";
            if (response.IsSuccessful)
                logger.LogMessage(line);
            else
                logger.LogError(line);
        }
    }
}
