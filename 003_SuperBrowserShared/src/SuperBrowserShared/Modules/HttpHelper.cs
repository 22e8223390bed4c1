using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Network;

namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The modules' server calls: a form post to the QUAVITIX server, answered {"code","msg","data"}.
    /// The task's result is null when the server could not be reached or its answer not read.
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// The server's answer: Code and Msg as sent, Data as raw JSON; a missing code reads as 0
        /// and a missing data as null.
        /// </summary>
        public class ApiResult
        {
            public int Code { get; set; }
            public JToken Data { get; set; }
            public string Msg { get; set; }
        }

        /// <summary>
        /// Both report calls share one endpoint; the New form adds task_type.
        /// </summary>
        public static Task<ApiResult> PluginPeportPut(string code, string name, string data, int type)
        {
            return Post("/plugin/report/put", new JObject { { "code", code }, { "name", name }, { "data", data }, { "type", type } });
        }

        public static Task<ApiResult> PluginPeportPutNew(string code, string name, string data, int type, string taskType)
        {
            return Post("/plugin/report/put", new JObject { { "code", code }, { "name", name }, { "data", data }, { "type", type }, { "task_type", taskType } });
        }

        public static Task<ApiResult> GetAppInstallData()
        {
            return Post("/app/install/get", new JObject());
        }

        public static Task<ApiResult> SetAppInstallData(string data)
        {
            return Post("/app/install/set", new JObject { { "data", data } });
        }

        public static Task<ApiResult> GetHistoryGarlaTraIds()
        {
            return Post("/store/history/get", new JObject());
        }

        public static Task<ApiResult> SetHistoryGarlaTraIds(string data)
        {
            return Post("/store/history/set", new JObject { { "data", data } });
        }

        /// <summary>Whether the company's black/white list lets the url be opened (SystemInfoModule.ReloadBlackWhiteList).</summary>
        public static Task<ApiResult> CheckUrlAccessLimit(string url)
        {
            return Post("/url/access/check", new JObject { { "url", url } });
        }

        /// <summary>
        /// Runs on the thread pool. Any failure, whether no connection or unreadable JSON, is
        /// logged with the path and gives a null result instead of a faulted task.
        /// </summary>
        private static Task<ApiResult> Post(string path, JObject form)
        {
            return Task.Run(() =>
            {
                try
                {
                    // The form goes to QUAVITIXServerAPI.Post as its JSON text.
                    var answer = JObject.Parse(QUAVITIXServerAPI.Post(path, form.ToString()));
                    return new ApiResult { Code = answer.Value<int>("code"), Data = answer["data"], Msg = answer.Value<string>("msg") };
                }
                catch (Exception ex)
                {
                    Logger.Info($"HttpHelper {path} error msg={ex.Message}");
                    return null;
                }
            });
        }
    }
}
