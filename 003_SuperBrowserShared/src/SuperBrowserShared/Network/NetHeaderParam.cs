using System.Linq;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Local headers that ride beside the real ones: the data source and the fail-try count
    /// (the names of HttpRequestHelpers).
    /// </summary>
    public static class NetHeaderParam
    {
        public const string HEADER_HTTP_DATASOURCE = HttpRequestHelpers.DATA_SOURCE;

        public const string HEADER_HTTP_FAIL_TRY_DECREASE_COUNT = HttpRequestHelpers.FAIL_TRY_COUNT;

        /// <summary>
        /// Adds the JSON content type that a V100 body needs, unless one is set.
        /// </summary>
        public static string[][] AddHeader(string[][] headers)
        {
            headers = headers ?? new string[][] { };
            if (headers.Any(h => h[0].Equals("Content-Type", System.StringComparison.OrdinalIgnoreCase)))
                return headers;
            return headers.Concat(new[] { new[] { "Content-Type", "application/json" } }).ToArray();
        }

        public static void setDatasource(string[][] headers, int dataSource)
        {
            Set(headers, HEADER_HTTP_DATASOURCE, dataSource);
        }

        public static void setFailTry(string[][] headers, int failTry)
        {
            Set(headers, HEADER_HTTP_FAIL_TRY_DECREASE_COUNT, failTry);
        }

        private static void Set(string[][] headers, string name, int value)
        {
            foreach (var header in headers.Where(h => h[0] == name))
                header[1] = value.ToString();
        }
    }
}
