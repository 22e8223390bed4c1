namespace SuperBrowserShared
{
    /// <summary>
    /// Look of the program's message boxes.
    /// </summary>
    public class MessageBoxStyle
    {
        public string Font { get; set; }

        public bool AutoSize { get; set; }

        public string SoundPath { get; set; }

        public bool Topmost { get; set; }
    }
}
