/*
 * Starts extra copies of a helper executable, each from its own per-company folder under the temp
 * "app" cache, and reports which of those copies are running. OpenApp rebuilds a company's folder
 * from the main cache, writes merged login data to a file in the system temp directory, then
 * starts the executable. GetAppRunning finds running processes whose executable sits one folder
 * below that cache and returns those folder names.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

using System.Diagnostics;
using System.IO;
using System.IO.Compression;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace SuperBrowserShared.Modules
{
    public class MultipleAppModule : BaseNativeModule
    {
        public override string Name => "multipleapp";

        /// <summary>
        /// Each launched copy lives in CachePath\&lt;companyId&gt;, the layout that IsAppFolder
        /// checks and GetAppRunningList reads back.
        /// </summary>
        string CachePath => Path.Combine(UIHelper.TempPath, "app");


        public MultipleAppModule()
        {

        }

        [NativeMethod]
        public void GetAppRunning(IPromise promise)
        {
            var runningApps = GetAppRunningList();
            promise.Resolve(runningApps);
        }

        //外链APP中打开应用
        [NativeMethod]
        public void OpenApp(string companyId, JObject logininfo, IPromise promise)
        {
            string path = Path.Combine(CachePath, companyId);
            try
            {
                // companyId must resolve to exactly one folder level under CachePath, or the call
                // rejects before touching the disk.
                if (!IsAppFolder(path))
                {
                    promise.Reject("启动失败");
                    return;
                }

                // Any earlier copy of the folder is removed before the main cache contents are
                // copied in again.
                if(Directory.Exists(path))
                {
                    Directory.Delete(path,true);
                }
                else
                {
                    Directory.CreateDirectory(path);
                }

                SBUtils.copyFolder(UIHelper.CachePath, path);

                // The update executable copied from the main cache is not kept in the launched
                // copy.
                string updateFile = Path.Combine(path, "CPUpdate.exe");

                if(File.Exists(updateFile))
                {
                    File.Delete(updateFile);
                }


                string appFile = Path.Combine(path, "cpropassist.exe");

                if(!File.Exists(appFile))
                {
                    promise.Reject("启动失败");
                    return;
                }

                JObject logininfo2 = new JObject();

                // JObject.Add throws on an existing key, so if logininfo already holds one of the
                // four process_ keys below, the call ends in the catch and is rejected.
                foreach (var item in logininfo)
                {
                    logininfo2.Add(item.Key,item.Value);                    
                }

                logininfo2.Add("process_uname", UIHelper.GetCommandLineArgument("user"));
                logininfo2.Add("process_pwd", UIHelper.GetCommandLineArgument("password"));
                logininfo2.Add("process_timestamp", UIHelper.GetCommandLineArgument("timestamp"));
                logininfo2.Add("process_sign", UIHelper.GetCommandLineArgument("sign"));

                string tempPath = Path.GetTempPath();

                string loginfile = Path.Combine(tempPath, "cpassist_login");

                // The file is replaced on every launch, so the most recent OpenApp call decides
                // its content.
                if (File.Exists(loginfile))
                {
                    File.Delete(loginfile);
                }

                using (StreamWriter sw = new StreamWriter(loginfile, false,Encoding.Default))
                {
                    sw.WriteLine(logininfo2.ToString());
                }

                // The promise resolves as soon as the process starts; its exit is not awaited.
                var process = Process.Start(appFile, "/mutiple=true");

                promise.Resolve(new { result = true, supportExit = UIHelper.debug});
            }
            catch(Exception ex)
            {
                promise.Reject(ex.Message);
            }
            
        }

        /// <summary>
        /// With cache T\app, "42" gives T\app\42, whose parent matches, so the result is true;
        /// "..\x" gives T\x and an empty id gives T\app, and both return false.
        /// </summary>
        private bool IsAppFolder(string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string full = Path.GetFullPath(path).TrimEnd(separators);
            string baseDir = Path.GetFullPath(CachePath).TrimEnd(separators);
            string parent = Path.GetDirectoryName(full);
            return parent != null && string.Equals(parent, baseDir, StringComparison.OrdinalIgnoreCase);
        }

        private List<string> GetAppRunningList()
        {
            List<string> runningApps = new List<string>();
            Process[] ps = Process.GetProcesses();
            foreach (Process p in ps)
            {
                // Any process whose MainModule cannot be read throws here and is skipped by the
                // empty catch.
                try
                {
                    var descpath = Path.GetDirectoryName(p.MainModule.FileName);

                    // For T\app\42\cpropassist.exe, descpath is T\app\42, its parent T\app is
                    // compared with CachePath, and "42" is added to the list.
                    if (string.Equals(Path.GetDirectoryName(descpath), CachePath, StringComparison.OrdinalIgnoreCase))
                    {
                        runningApps.Add(Path.GetFileName(descpath));
                    }
                }
                catch (Exception ex) { }
            }

            return runningApps;
        }

        //外链应用是否正在运行
        public bool isMultipleAppRunning
        {
            get
            {
                return false;                
            }
        }        

    }
}
