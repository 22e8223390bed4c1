/*
 * Serves JavaScript callers with three kinds of storage: key/value pairs, server-held data, and
 * caller-written SQL. Local and session pairs are kept in the CommonConst.TableParm table of two
 * separate SQLite databases, and every access is submitted to the logic processing worker. App
 * install data and GarlaTraIds are fetched or saved through HttpHelper on the logic assist worker,
 * and the server reply is mapped onto the promise. RunSql and Select execute caller-supplied SQL
 * against the CommonConst.CloudFileDatabase file, with parameters flattened to strings by
 * FormatParms.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.IPC;
using System;

namespace SuperBrowserShared.Modules
{
    public class StorageModule : BaseNativeModule
    {
        /// <summary>
        /// Shared by GetAppInstallData and SetAppInstallData, so only one of them starts its
        /// request at a time; the lock covers starting the call, while the continuation runs after
        /// it is released.
        /// </summary>
        private static readonly object sAppInstallDataLock = new object();
        public override string Name => "Storage";
        #region

        [NativeMethod]
        public void SetLocalStorage(string key, string value)
        {
            // No promise is taken, so the caller gets no result or error. INSERT OR REPLACE
            // replaces a row that conflicts on a unique constraint, so when key is unique the
            // latest value wins.
            ThreadManager.GetLogicProcessingInstance().Submit(() =>
            {
                GetLocalDatabaseHelper(CommonConst.DatabaseFileKey).SqlUpdate("INSERT OR REPLACE INTO " + CommonConst.TableParm +
                " (key, value) VALUES(@key, @value);", new Dictionary<string, string> { { "@key", key }, { "@value", value } });
            });
        }

        [NativeMethod]
        public void GetLocalStorage(string key, IPromise promise)
        {
            ThreadManager.GetLogicProcessingInstance().Submit(() =>
            {
                var list = GetLocalDatabaseHelper(CommonConst.DatabaseFileKey).SqlSelect("SELECT * FROM " + CommonConst.TableParm +
                " WHERE key = @key;", new Dictionary<string, string> { { "@key", key } });

                // Only exactly one matching row yields a value: zero rows, or several, give "". A
                // missing key therefore looks the same as a stored empty value.
                string value = list.Count == 1 ? list[0]["value"] : "";

                promise.Resolve(new JObject() {
                            {"key",key},
                            { "value", value} });
            });
        }

        [NativeMethod]
        public void SetSessionStorage(string key, string value)
        {
            ThreadManager.GetLogicProcessingInstance().Submit(() =>
            {
                // Session pairs go to a different database file, opened through
                // GetLocalSessionDatabaseHelper, so they never mix with the local pairs above.
                GetLocalSessionDatabaseHelper(CommonConst.SessionDatabaseFileKey).SqlUpdate("INSERT OR REPLACE INTO " + CommonConst.TableParm +
                " (key, value) VALUES(@key, @value);", new Dictionary<string, string> { { "@key", key }, { "@value", value } });
            });
        }

        [NativeMethod]
        public void GetSessionStorage(string key, IPromise promise)
        {
            ThreadManager.GetLogicProcessingInstance().Submit(() =>
            {
                var list = GetLocalSessionDatabaseHelper(CommonConst.SessionDatabaseFileKey).SqlSelect("SELECT * FROM " + CommonConst.TableParm +
                " WHERE key = @key;", new Dictionary<string, string> { { "@key", key } });

                // Same single-row rule as GetLocalStorage; an unset session key resolves as
                // {"key": key, "value": ""}.
                string value = list.Count == 1 ? list[0]["value"] : "";

                promise.Resolve(new JObject() {
                            {"key",key},
                            { "value", value} });
            });
        }

        [NativeMethod]
        public void GetAppInstallData(IPromise promise)
        {
            // Runs on the logic assist worker rather than the logic processing worker that handles
            // the SQLite calls.
            ThreadManager.GetLogicAssistInstance().Submit(() =>
            {
                lock (sAppInstallDataLock)
                {
                    HttpHelper.GetAppInstallData().ContinueWith(task =>
                    {
                        if (task.Result == null)
                        {
                            promise.Reject(NativeModuleError.API_ERROR, "Network connect error");
                            return;
                        }
                        if (task.Result.Code == (int)BackApiCode.Success)
                        {
                            promise.Resolve(task.Result.Data);
                            return;
                        }

                        promise.Reject(task.Result.Code, task.Result.Msg);
                    });
                }
            });
        }

        [NativeMethod]
        public void SetAppInstallData(string data, IPromise promise)
        {
            ThreadManager.GetLogicAssistInstance().Submit(() =>
            {
                lock (sAppInstallDataLock)
                {
                    // The raw data string is sent as given; a null result rejects with API_ERROR,
                    // and a non-Success code rejects with the server's own code and message.
                    HttpHelper.SetAppInstallData(data).ContinueWith(task =>
                    {
                        if (task.Result == null)
                        {
                            promise.Reject(NativeModuleError.API_ERROR, "Network connect error");
                            return;
                        }

                        if (task.Result.Code == (int)BackApiCode.Success)
                        {
                            promise.Resolve(task.Result.Data);
                            return;
                        }
                        promise.Reject(task.Result.Code, task.Result.Msg);
                    });
                }
            });
        }

        [NativeMethod]
        public void GetHistoryGarlaTraIds(IPromise promise)
        {
            ThreadManager.GetLogicAssistInstance().Submit(() =>
            {
                // Unlike the app install data calls, these requests take no lock, so a get and a
                // set can overlap.
                HttpHelper.GetHistoryGarlaTraIds().ContinueWith(task =>
                {
                    if (task.Result == null)
                    {
                        promise.Reject(NativeModuleError.API_ERROR, "Network connect error");
                        return;
                    }
                    if (task.Result.Code == (int)BackApiCode.Success)
                    {
                        promise.Resolve(task.Result.Data);
                        return;
                    }

                    promise.Reject(task.Result.Code, task.Result.Msg);
                });
            });
        }

        [NativeMethod]
        public void SetHistoryGarlaTraIds(string data, IPromise promise)
        {
            ThreadManager.GetLogicAssistInstance().Submit(() =>
            {
                HttpHelper.SetHistoryGarlaTraIds(data).ContinueWith(task =>
                {
                    if (task.Result == null)
                    {
                        promise.Reject(NativeModuleError.API_ERROR, "Network connect error");
                        return;
                    }

                    if (task.Result.Code == (int)BackApiCode.Success)
                    {
                        promise.Resolve(task.Result.Data);
                        return;
                    }
                    promise.Reject(task.Result.Code, task.Result.Msg);
                });
            });
        }

        [NativeMethod]
        public void OnHistoryGarlaTraIdsChange(string ids)
        {
            // Pushes the ids to the page by calling global.historyGarlaTraIds.callback_set with
            // {"storeIds": ids}; if no Callback is attached, nothing is sent.
            ThreadManager.GetLogicProcessingInstance().Submit(() =>
            {
                if (Callback != null)
                {
                    var data = new JObject
                    {
                        {"storeIds", ids},
                    };
                    Callback.CallJSCallback("global.historyGarlaTraIds.callback_set", data, null);
                }
            });
        }
        
        #endregion

        #region 云盘文件存储
        [NativeMethod]
        public void RunSql(string sql, JObject parms, IPromise promise)
        {
            ThreadManager.GetLogicProcessingInstance().Submit(() =>
            {
                try
                {
                    // Resolves with whatever SqlUpdate returns. Any exception becomes a rejection
                    // that carries only its message, without a code.
                    promise.Resolve(GetLocalDatabaseHelper(CommonConst.CloudFileDatabase).SqlUpdate(sql, FormatParms(parms)));
                }
                catch (Exception ex)
                {
                    promise.Reject(ex.Message);
                }
            });
        }

        [NativeMethod]
        public void Select(string sql, JObject parms, IPromise promise)
        {
            ThreadManager.GetLogicProcessingInstance().Submit(() =>
            {
                try
                {
                    // The rows are serialized into a JSON string under "rows", so the caller
                    // receives text to parse rather than an array.
                    var list = GetLocalDatabaseHelper(CommonConst.CloudFileDatabase).SqlSelect(sql, FormatParms(parms));

                    promise.Resolve(new JObject() {
                        { "rows", JsonConvert.SerializeObject(list)}
                    });
                }
                catch(Exception ex)
                {
                    // On failure the error is only logged and the promise still resolves, with
                    // "rows" set to "[]". Callers cannot tell a failed query from one that matched
                    // nothing.
                    Logger.Info($"Select error msg={ex.Message}\n{ex.StackTrace}");
                    promise.Resolve(new JObject() {
                        { "rows", JsonConvert.SerializeObject(new List<Dictionary<string, string>>())}
                    });
                }
            });
        }
        #endregion

        #region private
        private Dictionary<string, string> FormatParms(JObject parms)
        {
            var dict = new Dictionary<string, string>();
            if (parms != null)
            {
                foreach (var kv in parms)
                {
                    dict[kv.Key] = kv.Value.ToString();
                }
            }
            return dict;
        }

        /// <summary>
        /// Prefers a database already returned by GetLocalDatabase and falls back to
        /// GetNativeSQLLite only when that lookup returns null.
        /// </summary>
        private INativeSQLLite GetLocalDatabaseHelper(string filename)
        {
            var manager = NativeSQLliteManager.GetInstance();
            var result = manager.GetLocalDatabase(filename);
            if (result == null)
            {
                result = manager.GetNativeSQLLite(filename);
            }
            return result;
        }

        private INativeSQLLite GetLocalSessionDatabaseHelper(string filename)
        {
            var manager = NativeSQLliteManager.GetInstance();
            // The same lookup as GetLocalDatabaseHelper, except that the fallback call passes true
            // to GetNativeSQLLite.
            return manager.GetLocalDatabase(filename) ?? manager.GetNativeSQLLite(filename, true);
        }
        #endregion
    }
}
