using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using SuperBrowserCommonShared.IPC;
using SuperBrowserCommonShared.Native;

namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The modules' local databases, one per file name under DatabasePath, opened once through
    /// CommonNativeIMP.OpenSQLLite (the SQLite the host registered) with the key-value table made.
    /// </summary>
    public class NativeSQLliteManager
    {
        private static readonly NativeSQLliteManager instance = new NativeSQLliteManager();
        private readonly ConcurrentDictionary<string, INativeSQLLite> databases = new ConcurrentDictionary<string, INativeSQLLite>();

        public static string DatabasePath { get; set; } = Path.Combine(BaseConfig.AppPath, "Data");

        public static NativeSQLliteManager GetInstance()
        {
            return instance;
        }

        public INativeSQLLite GetLocalDatabase(string filename)
        {
            databases.TryGetValue(filename, out INativeSQLLite database);
            return database;
        }

        /// <summary>
        /// Opens the file's database; fresh drops what an earlier run left in it (session storage).
        /// </summary>
        public INativeSQLLite GetNativeSQLLite(string filename, bool fresh = false)
        {
            string path = Path.Combine(DatabasePath, filename);
            Directory.CreateDirectory(DatabasePath);
            if (fresh)
                File.Delete(path);
            var database = CommonNativeIMP.OpenSQLLite(path);
            database.SqlUpdate("CREATE TABLE IF NOT EXISTS " + CommonConst.TableParm + " (key TEXT PRIMARY KEY, value TEXT);", new Dictionary<string, string>());
            return databases.GetOrAdd(filename, database);
        }
    }
}
