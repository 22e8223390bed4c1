using SuperBrowserShared.Handler;

namespace SuperBrowserShared.Model.DataCache
{
    public static class DbUtil
    {
        /// <summary>
        /// The browser's row of the client's database (`grow`, keyed by the browser's cache key); null without one.
        /// </summary>
        public static string FindBrowserItem(string cacheKey)
        {
            string item = null;
            DBTool.UseDB(db =>
            {
                using (var command = db.sqlite.CreateCommand())
                {
                    command.CommandText = "select growStr from `grow` where growKey = @key limit 1";
                    command.Parameters.AddWithValue("@key", cacheKey);
                    item = command.ExecuteScalar() as string;
                }
            });
            return item;
        }
    }
}
