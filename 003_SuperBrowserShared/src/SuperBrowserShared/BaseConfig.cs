using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace SuperBrowserShared
{
    /// <summary>
    /// Start-up configuration shared by the program: paths, the device identifier and its upload
    /// flag, the UI language, the computer-use sessions and the log events with their handlers.
    /// The identifier, the flag and the language are kept in Config\BaseConfig.xml under AppPath,
    /// so they last from one start to the next.
    /// </summary>
    public static class BaseConfig
    {
        private static readonly object settingsLock = new object();
        private static XmlDocument settings;
        private static TextWriterTraceListener logListener;

        /// <summary>
        /// Folder of the running program, ending with a separator.
        /// </summary>
        public static string AppPath => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Folder for update information and crash dumps.
        /// </summary>
        public static string UpdateInformationDirectory => Path.Combine(AppPath, "UpdateInformation");

        private static string SettingsFile => Path.Combine(AppPath, "Config", "BaseConfig.xml");

        private static string LogFile => Path.Combine(AppPath, "Log", "app.log");

        /// <summary>
        /// Name of the encoding that request bodies are written in.
        /// </summary>
        public static string UriEncodingName = "utf-8";

        /// <summary>
        /// Device identifier: made once and kept in the settings file.
        /// </summary>
        public static string UUId
        {
            get
            {
                lock (settingsLock)
                {
                    var id = Read("UUId");
                    if (string.IsNullOrEmpty(id))
                    {
                        id = Guid.NewGuid().ToString();
                        Write("UUId", id);
                    }
                    return id;
                }
            }
        }

        /// <summary>
        /// Machine the device identifier was made on.
        /// </summary>
        public static string UUIdMark => Environment.MachineName;

        public static bool IsUploadedUUId
        {
            get { return Read("IsUploadedUUId") == bool.TrueString; }
            set { Write("IsUploadedUUId", value.ToString()); }
        }

        /// <summary>
        /// UI language; None until one is chosen.
        /// </summary>
        public static TextEnum CurrentTextEnum
        {
            get { return Enum.TryParse(Read("CurrentTextEnum"), out TextEnum value) ? value : TextEnum.None; }
            set { Write("CurrentTextEnum", value.ToString()); }
        }

        /// <summary>
        /// Address of the update server's update list (a JSON array of AppEntity entries); empty means none.
        /// </summary>
        public static string UpdateUrl
        {
            get { return Read("UpdateUrl"); }
            set { Write("UpdateUrl", value); }
        }

        /// <summary>
        /// Address that statistics events are posted to (a JSON array of events); empty means none.
        /// </summary>
        public static string SensorsUrl
        {
            get { return Read("SensorsUrl"); }
            set { Write("SensorsUrl", value); }
        }

        /// <summary>
        /// The exit-IP check services, comma-separated (BrowserEnvSafetyModel); without it, the code's placeholders.
        /// </summary>
        public static string IpCheckUrl
        {
            get { return Read("IpCheckUrl"); }
            set { Write("IpCheckUrl", value); }
        }

        /// <summary>
        /// Address of the server the VirtualFile host serves the user's files from (MelronexModel); empty means
        /// the built-in one.
        /// </summary>
        public static string MelronexUrl
        {
            get { return Read("MelronexUrl"); }
            set { Write("MelronexUrl", value); }
        }

        /// <summary>
        /// Computer-use sessions of this run, oldest first.
        /// </summary>
        public static ComputerUseTimeList ComputerUseTime { get; } = new ComputerUseTimeList();

        public static ComputerUseTimeItem CurComputerUseTime { get; set; }

        public static BaseLog Log { get; } = new BaseLog();

        /// <summary>
        /// Set by the host: starts the program again. Null means an exit without restart.
        /// </summary>
        public static Action RestartApp;

        /// <summary>
        /// Creates the working folders and sends the log to Log\app.log under AppPath (once).
        /// </summary>
        public static void InitializeByApp()
        {
            Directory.CreateDirectory(UpdateInformationDirectory);
            Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
            lock (settingsLock)
            {
                if (logListener != null)
                    return;
                logListener = new TextWriterTraceListener(LogFile);
                Trace.Listeners.Add(logListener);
                Trace.AutoFlush = true;
            }
        }

        public static void LogHandler(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message, "Info");
        }

        public static void LogUIHandler(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message, "UI");
        }

        public static void LogExceptionHandler(Exception exception)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + exception, "Exception");
        }

        private static string Read(string name)
        {
            lock (settingsLock)
                return Load().DocumentElement[name]?.InnerText;
        }

        private static void Write(string name, string value)
        {
            lock (settingsLock)
            {
                var doc = Load();
                var node = doc.DocumentElement[name] ?? doc.DocumentElement.AppendChild(doc.CreateElement(name));
                node.InnerText = value;
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                doc.Save(SettingsFile);
            }
        }

        private static XmlDocument Load()
        {
            if (settings != null)
                return settings;
            settings = new XmlDocument();
            try
            {
                if (File.Exists(SettingsFile))
                    settings.Load(SettingsFile);
            }
            catch (XmlException)
            {
                // A damaged file is started again from empty.
                settings = new XmlDocument();
            }
            if (settings.DocumentElement == null)
                settings.AppendChild(settings.CreateElement("BaseConfig"));
            return settings;
        }
    }
}
