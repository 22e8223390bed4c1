using System;
using System.Data.SQLite;
using System.IO;
using SuperBrowserShared.Modules;

namespace SuperBrowserShared.Handler
{
    /// <summary>
    /// The client's own SQLite database (grow.db beside the modules' databases) with its key-value
    /// table `grow`; one connection at a time.
    /// </summary>
    public class DBTool
    {
        private static readonly object locker = new object();

        public SQLiteConnection sqlite;

        public static string DBFile => Path.Combine(NativeSQLliteManager.DatabasePath, "grow.db");

        public static void UseDB(Action<DBTool> action)
        {
            // One lock covers the open, the table setup and the action, so connections never
            // overlap across threads. A long action holds up every other caller.
            lock (locker)
            {
                // The folder is created first, since SQLite can create the file but not its
                // directory.
                Directory.CreateDirectory(NativeSQLliteManager.DatabasePath);
                using (var sqlite = new SQLiteConnection("Data Source=" + DBFile))
                {
                    sqlite.Open();
                    using (var command = sqlite.CreateCommand())
                    {
                        // Runs on every call; "if not exists" makes it a no-op once the table is
                        // there.
                        command.CommandText = "create table if not exists `grow` (growKey text primary key, growStr text)";
                        command.ExecuteNonQuery();
                    }
                    // The connection is disposed when action returns, so the DBTool must not be
                    // kept or used afterwards.
                    action(new DBTool { sqlite = sqlite });
                }
            }
        }
    }
}
