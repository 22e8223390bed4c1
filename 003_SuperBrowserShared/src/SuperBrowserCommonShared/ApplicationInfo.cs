/*
 * Reports facts about the running application: its start time, version, name and the folders and
 * files it runs from. The start time and version are fixed once, when the type is first used, so
 * every read returns the same values. The path properties query the loaded assemblies again on
 * each call, except StartAppPath, which keeps the first existing entry-assembly file it finds;
 * AppStarter and hasAppStarter build on it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SuperBrowserCommonShared
{
    public class ApplicationInfo
    {
        static ApplicationInfo()
        {
            DateTime time = DateTime.Now;
            // Local time with a 24-hour clock, captured at type initialization, so it marks the
            // first use of ApplicationInfo rather than the start of the process.
            _activetime = time.ToString("yyyy-MM-dd HH:mm:ss");
            // This is the version of the assembly that holds this class, not of the entry
            // assembly.
            _version = Assembly.GetExecutingAssembly().GetName().Version;
            _name = null;
            starter_path = null;
        }

        private static string _activetime;
        private static readonly Version _version;

        public static string Activetime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activetime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _activetime = value;
            }
        }

        public static Version Version
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _version;
            }
        }


        public static string AppPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Trailing separators are trimmed so callers can append their own; a root result
                // such as C:\ becomes C:.
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
        }

        public static string AppCorePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Path.GetDirectoryName(typeof(ApplicationInfo).Assembly.Location).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
        }

        public static string ShortVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Version.Major + "." + Version.Minor;
            }
        }

        private static string _name;

        public static string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _name ?? typeof(ApplicationInfo).Assembly.GetName().Name;
            }
        }

        public static bool hasAppStarter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return !string.IsNullOrEmpty(ApplicationInfo.AppStarter);
            }
        }
        private static string starter_path;
        public static string AppStarter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Falls back from the cached entry file to AppPath, and returns an empty string
                // rather than null when neither exists, which hasAppStarter relies on.
                string text = ApplicationInfo.StartAppPath;
                if (File.Exists(text))
                {
                    return text;
                }
                text = ApplicationInfo.AppPath;
                if (File.Exists(text))
                {
                    return text;
                }
                return "";
            }
        }

        public static string StartAppPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only a path that exists is cached; until one is found, each call repeats the
                // lookup. File.Exists returns false for null, so a missing entry assembly yields
                // null.
                if (starter_path != null)
                    return starter_path;

                Assembly entry = Assembly.GetEntryAssembly();
                string path = entry != null ? entry.Location : null;

                if (File.Exists(path))
                    starter_path = path;
                return starter_path;
            }
        }


        public static string Platform
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "windows";
            }
        }
    }
}
