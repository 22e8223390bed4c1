using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static SuperBrowserShared.Utils;

namespace SuperBrowserShared.Modules
{
    public class ToDoModule : BaseNativeModule
    {
        /// <summary>
        /// Outer key is the browser id, inner key is the upload id; a repeated upload id for the
        /// same browser replaces the earlier model.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, ToDoModel>> tempMap;
        public static bool IsInit;
        private static ConcurrentQueue<UploadInfo> queue;
        private static bool isInstallTodoPlugin;

        /// <summary>
        /// Recreates the collections rather than clearing them, so references taken earlier keep
        /// pointing at the old contents; also turns the plugin flag off.
        /// </summary>
        public static void Reset()
        {
            tempMap = new ConcurrentDictionary<string, ConcurrentDictionary<string, ToDoModel>>();
            queue = new ConcurrentQueue<UploadInfo>();
            IsInit = false;
            isInstallTodoPlugin = false;
        }

        static ToDoModule()
        {
            tempMap = new ConcurrentDictionary<string, ConcurrentDictionary<string, ToDoModel>>();
            queue = new ConcurrentQueue<UploadInfo>();
            IsInit = false;
        }

        public override string Name
        {
            get { return nameof(ToDoModule); }
        }

        [NativeMethod]
        public void GetTodoPlugin(IPromise promise)
        {
            Logger.Info($"GetTodoPlugin ");
            // The flag is read before Task.Run, so a SetTodoPlugin call that lands while the task
            // is pending does not change this answer.
            var isInstalled = isInstallTodoPlugin;
            Task.Run(() =>
            {
                if (isInstalled)
                {
                    var response = new
                    {
                        is_todo = true
                    };
                    promise.Resolve(JSON.Serialize(response));
                    return;
                }
                // A missing plugin is reported through Reject, unlike the other methods here,
                // which always resolve.
                promise.Reject("The current version does not need todo");
            });
        }

        [NativeMethod]
        public void SetTodoPlugin(IPromise promise)
        {
            Logger.Info($"SetTodoPlugin ");
            isInstallTodoPlugin = true;
            promise.Resolve(new
            {
                is_installed = isInstallTodoPlugin
            }.AsJson());
        }

        [NativeMethod]
        public void GetToDoCount(IPromise promise)
        {
            Logger.Info($"GetToDoCount ");
            // Sums models across all browsers, e.g. two models under one browser and one under
            // another give a count of 3.
            var count = tempMap == null ? 0 : tempMap.Values.Sum(map => map.Count);
            promise.Resolve(new
            {
                count = count
            }.AsJson());
        }

        [NativeMethod]
        public void SetTodoIsOpen(IPromise promise)
        {
            Logger.Info($"SetTodoIsOpen ");
            IsInit = true;
            promise.Resolve(new
            {
                is_todo = isInstallTodoPlugin
            }.AsJson());
        }

        [NativeMethod]
        public void Refresh(IPromise promise)
        {
            Logger.Info($"Refresh ");
            // Drops every handed-out item that has not yet been claimed through UploadFile; queued
            // items and tempMap are untouched.
            UploadIdMap.Clear();
            promise.Resolve(new { }.AsJson());
        }

        [NativeMethod]
        public void UploadFile(JObject obj, IPromise promise)
        {
            Logger.Info($"UploadFile obj = {obj}");
            // A missing upload_id becomes an empty string, so the lookup simply fails and yields
            // the 404 payload.
            var uploadId = GetSafeString(obj, "upload_id") ?? string.Empty;
            Task.Run(() =>
            {
                UploadInfo uploadInfo;
                // TryRemove makes each handed-out item claimable once; a second call with the same
                // id gets the 404 payload.
                if (UploadIdMap.TryRemove(uploadId, out uploadInfo))
                {
                    promise.Resolve(new
                    {
                        info = JSON.Serialize(uploadInfo)
                    }.AsJson());
                    return;
                }
                var response = new
                {
                    error_code = 404,
                    error_message = uploadId + " not Found"
                };
                // The not-found case still resolves, with error_code 404 in the payload, so
                // callers must inspect the body rather than rely on rejection.
                promise.Resolve(JSON.Serialize(response));
            });
        }

        [NativeMethod]
        public void CreateToDo(JObject obj, IPromise promise)
        {
            Logger.Info($"CreateToDo obj = {obj}");
            Task.Run(() =>
            {
                // Milliseconds since the Unix epoch as a string, e.g. one second past 1970-01-01
                // UTC gives "1000".
                var time = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();
                JArray urlHistory;
                // The current url and title are always appended as the newest history entry,
                // whether or not the caller sent a history.
                if (obj["url_history"] == null)
                {
                    urlHistory = new JArray();
                    urlHistory.Add(JObject.FromObject(new
                    {
                        url = GetSafeString(obj, "url"),
                        title = GetSafeString(obj, "title"),
                        time = time
                    }));
                }
                else
                {
                    //添加到url_history里面去
                    urlHistory = obj["url_history"] as JArray ?? new JArray();
                    urlHistory.Add(JObject.FromObject(new
                    {
                        url = GetSafeString(obj, "url"),
                        title = GetSafeString(obj, "title"),
                        time = time
                    }));
                }
                var toDoModel = new ToDoModel
                {
                    Title = GetSafeString(obj, "title"),
                    Url = GetSafeString(obj, "url"),
                    Desc = GetSafeString(obj, "desc"),
                    SessionId = GetSafeString(obj, "session_id"),
                    StoreId = GetSafeString(obj, "store_id"),
                    UrlHistory = urlHistory,
                    ErrorCode = GetSafeString(obj, "error_code"),
                    FailedResource = GetSafeString(obj, "failed_resource"),
                    ScreenshotUrl = GetSafeString(obj, "screenshot_url"),
                    ScreenshotSzie = obj.Value<long?>("screenshot_szie") ?? 0L,
                    EntrySource = GetSafeString(obj, "entrySource"),
                    Common = obj["common_par"] as JObject
                };
                // browser_id and upload_id come straight from the request and decide whether
                // anything is stored; the promise resolves either way.
                AddUploadInfoIntoQueue(GetSafeString(obj, "browser_id"), GetSafeString(obj, "session_id"), GetSafeString(obj, "upload_id"), toDoModel);
                promise.Resolve(new { }.AsJson());
            });
        }

        /// <summary>
        /// Does nothing when browserId or uploadId is null, so such a to-do is neither counted nor
        /// queued.
        /// </summary>
        private void AddUploadInfoIntoQueue(string browserId, string sessionId, string uploadId, ToDoModel toDoModel)
        {
            if (browserId == null || uploadId == null)
            {
                return;
            }
            var browserMap = tempMap.GetOrAdd(browserId, key => new ConcurrentDictionary<string, ToDoModel>());
            var uploadInfos = new List<UploadInfo>();
            // Base64 and FilePath both carry the screenshot url as given.
            var screenshotInfo = new UploadInfo()
            {
                SessionId = sessionId,
                UploadId = uploadId,
                Base64 = toDoModel.ScreenshotUrl,
                FilePath = toDoModel.ScreenshotUrl,
                IsScreenshot = true,
                BrwoserId = browserId,
                Title = toDoModel.Title
            };
            var urlsInfo = new UploadInfo
            {
                SessionId = sessionId,
                UploadId = uploadId,
                FilePath = JsonConvert.SerializeObject(toDoModel),
                IsScreenshot = false,
                BrwoserId = browserId,
                Title = toDoModel.Title
            };
            uploadInfos.Add(screenshotInfo);
            uploadInfos.Add(urlsInfo);
            // The screenshot item is queued ahead of the model item, so GetToDoInfo returns them
            // in that order.
            queue.Enqueue(screenshotInfo);
            queue.Enqueue(urlsInfo);
            toDoModel.UploadInfos = uploadInfos;
            browserMap[uploadId] = toDoModel;
        }

        [NativeMethod]
        public void GetToDoInfo(JObject obj, IPromise promise)
        {
            Logger.Info($"GetToDoInfo obj = {obj}");
            Task.Run(() =>
            {
                UploadInfo uploadInfo;
                // Returns one item per call; an empty queue resolves with an empty object, which
                // callers can treat as "nothing pending".
                if (queue.TryDequeue(out uploadInfo))
                {
                    if (uploadInfo.UploadId != null)
                    {
                        // Both items of one to-do share an upload id, so if both are dequeued
                        // before UploadFile runs, the model item replaces the screenshot item
                        // here.
                        UploadIdMap[uploadInfo.UploadId] = uploadInfo;
                    }
                    promise.Resolve(new
                    {
                        info = JSON.Serialize(uploadInfo)
                    }.AsJson());
                    return;
                }
                promise.Resolve(new { }.AsJson());
            });
        }

        [NativeMethod]
        public void GetCheckNew(string needUpdate, IPromise promise)
        {
            Logger.Info($"-------- GetCheckNew--------- needUpdate = {needUpdate}");
            var response = new
            {
                need_update = "1".Equals(needUpdate)
            };
            promise.Resolve(JSON.Serialize(response));
        }

        [NativeMethod]
        public void GetSheduledCustomers(IPromise promise)
        {
            // Per-browser model counts, keyed by browser id, serialized below as a nested JSON
            // string.
            var customers = new ConcurrentDictionary<string, int>();
            if (tempMap == null || tempMap.Count == 0)
            {
                promise.Resolve(new { }.AsJson());
                return;
            }
            foreach (var browserId in tempMap.Keys)
            {
                ConcurrentDictionary<string, ToDoModel> browserMap;
                // Browsers whose map is empty are left out, so they appear neither in customers
                // nor in the total.
                if (browserId == null || !tempMap.TryGetValue(browserId, out browserMap) || browserMap.Count == 0)
                {
                    continue;
                }
                customers[browserId] = browserMap.Count;
            }
            var response = new
            {
                scheduled = customers.Values.Sum(),
                customers = Newtonsoft.Json.JsonConvert.SerializeObject(customers)
            };
            promise.Resolve(JSON.Serialize(response));
        }

        /// <summary>
        /// One stored to-do; property names match the snake_case request keys, and this is the
        /// shape embedded in the model upload item's FilePath.
        /// </summary>
        public class ToDoModel
        {
            /// <summary>
            /// Holds the screenshot and model items queued for this to-do; it has no JsonProperty,
            /// so it keeps its C# name when serialized.
            /// </summary>
            public List<UploadInfo> UploadInfos { get; set; }

            [JsonProperty("session_id")]
            public string SessionId { get; set; }

            [JsonProperty("url")]
            public string Url { get; set; }

            [JsonProperty("desc")]
            public string Desc { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("store_id")]
            public string StoreId { get; set; }

            [JsonProperty("url_history")]
            public JArray UrlHistory { get; set; }

            [JsonProperty("error_code")]
            public string ErrorCode { get; set; }

            [JsonProperty("failed_resource")]
            public string FailedResource { get; set; }

            [JsonProperty("screenshot_url")]
            public string ScreenshotUrl { get; set; }

            [JsonProperty("screenshot_szie")]
            public long ScreenshotSzie { get; set; }

            [JsonProperty("entrySource")]
            public string EntrySource { get; set; }

            [JsonProperty("common_par")]
            public JObject Common { get; set; }
        }

        /// <summary>
        /// One unit of upload work passed to the bridge as JSON; IsScreenshot tells the screenshot
        /// item apart from the serialized-model item.
        /// </summary>
        public class UploadInfo
        {
            [JsonProperty("session_id")]
            public string SessionId { get; set; }

            [JsonProperty("upload_id")]
            public string UploadId { get; set; }

            [JsonProperty("base64")]
            public string Base64 { get; set; }

            [JsonProperty("file_path")]
            public string FilePath { get; set; }

            [JsonProperty("s3_url")]
            public string S3Url { get; set; }

            /// <summary>
            /// Has no JsonProperty, so it is serialized under its C# name rather than a snake_case
            /// key.
            /// </summary>
            public string TempPath { get; set; }

            [JsonProperty("is_screenshot")]
            public bool IsScreenshot { get; set; }

            [JsonProperty("browser_id")]
            public string BrwoserId { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("uriType")]
            public string UriType { get; set; }

            [JsonProperty("downloadPresignUrl")]
            public string DownloadPresignUrl { get; set; }
        }
    }
}
