using System.IO;

namespace Localization
{
    /// <summary>
    /// A pack's settings, read from the "Key=Value" lines of its mode.resource.setting file (the
    /// setting that the mode-package copy carries over, so both sides of the version check have it).
    /// </summary>
    public class ResourcePackConfiguration
    {
        public const string FileName = "mode.resource.setting";

        public string Version { get; private set; }

        /// <summary>
        /// Prefix of the pack's "&lt;prefix&gt;.&lt;language&gt;.po" files; null means "res".
        /// </summary>
        public string FilePrefix { get; private set; }

        public static ResourcePackConfiguration Load(string packFolder)
        {
            var config = new ResourcePackConfiguration();
            var path = packFolder + "/" + FileName;
            if (!File.Exists(path)) return config;
            foreach (var line in File.ReadAllLines(path))
            {
                var arr = line.Split(new[] { '=' }, 2);
                if (arr.Length < 2) continue;
                var val = arr[1].Trim();
                switch (arr[0].Trim())
                {
                    case "Version": config.Version = val; break;
                    case "FilePrefix": config.FilePrefix = val; break;
                }
            }
            return config;
        }
    }
}
