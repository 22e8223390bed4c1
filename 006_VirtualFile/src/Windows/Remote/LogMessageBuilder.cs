using System.Text;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// Builds one trace line of a server call.
    /// </summary>
    public class LogMessageBuilder
    {
        private readonly StringBuilder text = new StringBuilder();

        public static LogMessageBuilder StartBuild() => new LogMessageBuilder();

        public LogMessageBuilder Append(string value)
        {
            text.Append(value);
            return this;
        }

        public override string ToString() => text.ToString();
    }
}
