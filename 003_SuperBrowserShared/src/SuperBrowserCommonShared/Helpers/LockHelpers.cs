/*
 * Hands out lock objects by string key, most of them taken from LockHub with keys built from an
 * id, plus a local per-key object map. It also waits until a browser profile's "Local State" file
 * can be copied. LockWithFile serializes an action across processes through an exclusively opened
 * lock file. WaiteSignal and SetSignal pair up through IPCWorker channels chosen by signal name.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace SuperBrowserCommonShared.Helpers
{
    public static class LockHelpers
    {
        private static readonly Dictionary<string, object> sKeyValueLockMap = new Dictionary<string, object>();
        public static object GetBrowserLock(string browserId)
        {
            // URLs and builtin plug ids are also used as keys unchanged, so an equal string maps
            // to the same key as a browser id; the suffixed keys keep file and download locks
            // apart.
            return LockHub.Instance.GetLockByKeyAsObj($@"{browserId}");
        }
        public static object GetUrlLock(string url)
        {
            return LockHub.Instance.GetLockByKeyAsObj(url);
        }
        
        public static object GetPathLock(string browserId)
        {
            return LockHub.Instance.GetLockByKeyAsObj($@"{browserId}.filelock");
        }

        public static object GetDownloadLock(string downloadId)
        {
            return LockHub.Instance.GetLockByKeyAsObj($@"{downloadId}.downloadlock");
        }


        public static object GetBuiltinPlugLock(string builtinPlugId)
        {
            return LockHub.Instance.GetLockByKeyAsObj(builtinPlugId);
        }


        /// <summary>
        /// Lookup and insert happen under a monitor on the map, so concurrent callers with the same
        /// key get the same object. Entries are never removed.
        /// </summary>
        public static object GetKeyValueLock(string key)
        {
            Monitor.Enter(sKeyValueLockMap);
            try
            {
                if (!sKeyValueLockMap.TryGetValue(key, out object obj))
                {
                    var res = new object();
                    sKeyValueLockMap[key] = res;
                    return res;
                }
                return obj;
            }
            finally
            {
                Monitor.Exit(sKeyValueLockMap);
            }
        }

        /// <summary>
        /// Returns true when "Local State" is missing or can be copied to a fixed temp file, which
        /// it overwrites. With count 20, an IOException leads to recursion with counts 19 down to
        /// -1, which gives 22 attempts 10 ms apart. Any other exception, or a failure at -1,
        /// returns false.
        /// </summary>
        public static bool WaitForBrowserFileLock(string userDataPath)
        {
            return WaitForCanReadFile(userDataPath, 20);
        }

        class LockFileError : Exception
        {

        }
        private static bool WaitForCanReadFile(object userDataPath, int count)
        {
            try
            {
                if (!File.Exists(Path.Combine(userDataPath.ToString(), "Local State")))
                {
                    return true;
                }
                File.Copy(Path.Combine(userDataPath.ToString(), "Local State"), @"C:\Users\Public\Documents\Local_State_temp", true);
                return true;
            }
            catch (Exception exp)
            {
                if (count >= 0)
                {
                    count -= 1;
                    if (exp is IOException)
                    {
                        Thread.Sleep(10);
                        return WaitForCanReadFile(userDataPath, count);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Uses int.MaxValue as the number of close-and-delete attempts.
        /// </summary>
        public static void LockWithFile(string file, Action action, string lockfileDir = null)
        {
            LockWithFile(file, action, int.MaxValue, lockfileDir);
        }

        /// <summary>
        /// The lock file is named "_lock_{file}" in lockfileDir, which defaults to the application
        /// base directory, and it is opened with FileShare.None so only one holder exists at a
        /// time.
        /// </summary>
        public static void LockWithFile(string file, Action action, int maxtry, string lockfileDir = null)
        {
            if (lockfileDir == null)
            {
                lockfileDir = AppDomain.CurrentDomain.BaseDirectory;
            }
            while (true)
            {
                try
                {
                    var fs = (new FileInfo(Path.Combine(lockfileDir, $"_lock_{file}"))).Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    try
                    {
                        // While another holder has the lock file open (a sharing violation), or
                        // its close and delete fail, the whole step runs again after 10 ms. Any
                        // other exception, one from the action included, goes to the caller.
                        action();
                        // With maxtry of zero or less, no delete is attempted, so res stays false
                        // and the whole step repeats, action included.
                        int count = maxtry;
                        bool res = false;
                        while (count > 0)
                        {
                            count -= 1;
                            try
                            {
                                fs.Close();
                                File.Delete(Path.Combine(lockfileDir, $"_lock_{file}"));
                                res = true;
                                break;
                            }
                            catch
                            {

                            }
                        }
                        if (!res)
                        {
                            throw new LockFileError();
                        }
                        break;
                    }
                    finally
                    {
                        try
                        {
                            fs.Close();
                        }
                        catch
                        {

                        }
                    }
                }

                catch (Exception e) when (e is LockFileError || e.HResult == unchecked((int)0x80070020))
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// The local function h registers the channel callback before WaitOne starts, so a message
        /// that arrives during the wait is captured. The method returns the received JObject, or an
        /// empty one if the timeout in milliseconds passes first.
        /// </summary>
        public static JObject WaiteSignal(string signal, int timeout)
        {
            var res = new JObject();
            var syncevent = new AutoResetEvent(false);
            h();
            bool e = syncevent.WaitOne(timeout);
            return res;
            void h()
            {
                var ipcworker = IPCWorker.GetIPCWorkerByName(signal);
                ipcworker.SetChannelCallback((obj) =>
                {
                    lock (syncevent)
                    {
                        res = obj; syncevent.Set();
                    }
                });
            }
        }

        /// <summary>
        /// A null data is sent as an empty JObject; the signal name selects the same IPCWorker
        /// channel that WaiteSignal listens on.
        /// </summary>
        public static void SetSignal(string signal, JObject data = null)
        {
            if (data == null)
            {
                data = new JObject();
            }
            var ipcworker = IPCWorker.GetIPCWorkerByName(signal);
            ipcworker.SendChannelMsg(data);
        }
    }
}
