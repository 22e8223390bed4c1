using System;
using System.IO;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// Fluent log line: LogHelpers.Info().Source(..).Message(..).LogFile(..).Print().
    /// Written to the console, and also to Log/&lt;file&gt;.log beside the exe when LogFile names one.
    /// </summary>
    public class LogHelpers
    {
        private readonly string level;
        private string source;
        private string message;
        private string file;

        private LogHelpers(string level)
        {
            this.level = level;
        }

        public static LogHelpers Info() => new LogHelpers("INFO");

        public static LogHelpers Error() => new LogHelpers("ERROR");

        public static LogHelpers Fatal() => new LogHelpers("FATAL");

        public static LogHelpers Exception(LogType type) => new LogHelpers("EXCEPTION");

        public LogHelpers Source(string source)
        {
            this.source = source;
            return this;
        }

        public LogHelpers Message(string message)
        {
            this.message = message;
            return this;
        }

        public LogHelpers LogFile(string file)
        {
            this.file = file;
            return this;
        }

        public void Print()
        {
            // An unset source or message leaves an empty gap in the line.
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {source} {message}";
            Console.WriteLine(line);
            if (!string.IsNullOrEmpty(file))
            {
                // Only IOException is ignored; a denied write still throws out of Print.
                try
                {
                    // The Log folder sits under the app's base directory; CreateDirectory does
                    // nothing when it already exists.
                    string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                    Directory.CreateDirectory(dir);
                    // .log is appended to the given name, so pass the name without an extension;
                    // each Print appends one line.
                    File.AppendAllText(Path.Combine(dir, file + ".log"), line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
