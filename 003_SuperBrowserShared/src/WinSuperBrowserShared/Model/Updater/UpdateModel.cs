/*
 * Runs the install side of an update described by an AppEntity. It parses the checksum file,
 * checks Bundle.zip, unpacks it into UploadRootPath and checks every unpacked file. It then
 * records the result in a JSON flag file in the config directory. LoadFileCheckMd5Entity must
 * succeed first, because CheckZipMd5, CheckAllFileMd5 and Verify all read the parsed checksums.
 * The Clear methods reset that flag and delete downloaded or app data, while the static CheckData
 * and KillProcess check the input and stop running processes.
 */
using System;
using System.Linq;
using System.Reflection.Emit;
using System.Text;
using Newtonsoft.Json;
using System.IO.Compression;
using System.IO;
using System.Diagnostics;
using SuperBrowserShared;
using System.Security.Cryptography;
using class_library.Util;
using Newtonsoft.Json.Linq;

namespace WinSuperBrowserShared.Model.Updater
{
    public class UpdateModel
    {
        /// <summary>
        /// Stays null until LoadFileCheckMd5Entity parses the checksum file; the three check
        /// methods read it.
        /// </summary>
        FileMd5Entity mFileMd5Entity;
        AppEntity entity { get; set; }



        public UpdateModel( AppEntity entity)
        {
            this.entity = entity;
        }

        //filemd5
        public bool LoadFileCheckMd5Entity( ref string msg)
        {

            // The file is read outside the try, so a missing or unreadable file throws to the
            // caller; only a JSON parse error returns false with "Bad Check File".
            string json = File.ReadAllText(entity.Md5FilePath, Encoding.UTF8);

            try
            {
                mFileMd5Entity = JsonConvert.DeserializeObject<FileMd5Entity>(json);
                return true;
            }
            catch (Exception e)
            {
                msg = "Bad Check File";
            }
            return false;
        }

        //  Bundle.Zip
        public bool CheckZipMd5(ref string msg)
        {
            string zipMd5 = CheckSum.MD5File(entity.UploadRootPath + Path.DirectorySeparatorChar + "Bundle.zip");
            // The check is an ordinal string comparison, so the hex case from CheckSum.MD5File
            // must match the JSON; for example, "AB12" against "ab12" fails.
            if (zipMd5 != mFileMd5Entity.zipmd5)
            {
                msg = "Bundle.zip md5 mismatch " + zipMd5+" ; "+ mFileMd5Entity.zipmd5;
                return false;
            }
            return true;
        }

        public bool Decompress(ref string msg)
        {
            string zipPath = entity.UploadRootPath + Path.DirectorySeparatorChar + "Bundle.zip";
            string tmpPath = entity.UploadRootPath ;
            try
            {
                // Unpacks into the folder that holds Bundle.zip, so the FileName entries in the
                // checksum file are relative to UploadRootPath.
                ZipFileUtil.UnZipFile(zipPath, tmpPath);
                return true;
            }
            catch (System.Exception e)
            {
                msg = "Decompress Error "+e.Message;
            }
            return false;
        }

        public bool CheckAllFileMd5(ref string msg)
        {
            string tmpPath = entity.UploadRootPath;
            // Stops at the first mismatch and puts that path in msg; an empty files list passes.
            foreach (var iitem in mFileMd5Entity.files)
            {
                string filePath = tmpPath + Path.DirectorySeparatorChar + iitem.FileName;
                string md5 = CheckSum.MD5File(filePath);
                if (iitem.Md5 != md5)
                {
                    msg = "file is different:" + filePath;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same zip check as CheckZipMd5 but without a message.
        /// </summary>
        public bool Verify()
        {
            string zipmd5 = CheckSum.MD5File(entity.UploadRootPath + Path.DirectorySeparatorChar + "Bundle.zip");
            if (zipmd5 != mFileMd5Entity.zipmd5)
            {
                return false;

            }
            return true;
        }

        private static string MailAPPName
        {
            get
            {
                return LanguageRes.Instance.GetValue(TextEnum.Welbenix_OUTLOOK).IfIsNullOrEmpty(SimpleJsonUtil.APP_DIR_NAME);
            }
        }

        /// <summary>
        /// Name of the flag file in APP_CONFIG_DIR; it is read and written by the GetUpdateReady,
        /// SetUpdateReady and Clear methods.
        /// </summary>
        private static string SignFileName = @"Welbenix.txt";
        public bool GetUpdateReady()
        {
            string strPath = Path.Combine(SimpleJsonUtil.SimpleJsonInstance.APP_CONFIG_DIR, SignFileName);
            FlagEntity mFlagEntity = SimpleJsonUtil.SimpleJsonInstance.DoDe<FlagEntity>(strPath);
            // Ready needs a flag that was read, with IsReady true and IsFailure not true; a null
            // result from DoDe gives false.
            return mFlagEntity != null && mFlagEntity.IsFailure != true && mFlagEntity.IsReady == true;
        }

        public void SetUpdateReady()
        {
            string filePath = Path.Combine(SimpleJsonUtil.SimpleJsonInstance.APP_CONFIG_DIR, SignFileName);
            FlagEntity mFlagEntity = SimpleJsonUtil.SimpleJsonInstance.DoDe<FlagEntity>(filePath);
            if (mFlagEntity == null)
            {
                mFlagEntity = new FlagEntity();
            }
            // Only the Client and Single modes change the fields; in other modes the existing
            // flag, or a new default one with IsReady false, is written back unchanged.
            if (entity.UpdateMode == Mode.Client || entity.UpdateMode == Mode.Single)
            {
                mFlagEntity.EditTime = DateTime.Now;
                mFlagEntity.Version = entity.Version;
                mFlagEntity.IsFailure = false;
                // For example, Status 3 writes IsReady true, and Status -2 (checkFileError) writes
                // false.
                mFlagEntity.IsReady = entity.Status == (int)AppEntity.UploadStatus.ready;
            }

            SimpleJsonUtil.SimpleJsonInstance.DoSe(filePath, mFlagEntity);
        }

        public void ClearAppFiles()
        {
            try
            {
                string filePath = Path.Combine(SimpleJsonUtil.SimpleJsonInstance.APP_CONFIG_DIR, SignFileName);
                FlagEntity jsonobj = SimpleJsonUtil.SimpleJsonInstance.DoDe<FlagEntity>(filePath);
                // Setting IsFailure makes GetUpdateReady return false afterwards; the flag is
                // rewritten only if it was ready.
                if (jsonobj != null && jsonobj.IsReady)
                {
                    jsonobj.IsReady = false;
                    jsonobj.IsFailure = true;
                    SimpleJsonUtil.SimpleJsonInstance.DoSe(filePath, jsonobj);
                }

                string appPath = SimpleJsonUtil.SimpleJsonInstance.APP_DATA_DIR_PATH;
                if (Directory.Exists(appPath))
                {
                    // Deletes the whole app data tree. Any exception here or above ends the method
                    // with a debug message, so the remaining steps are skipped.
                    Directory.Delete(appPath, true);
                }
            }
            catch (Exception e)
            {
                Debug.Print("UpdateModel->ClearAppFiles exception");
            }
        }

        public void ClearUpdateFile()
        {
            try
            {

                string filePath = Path.Combine(SimpleJsonUtil.SimpleJsonInstance.APP_CONFIG_DIR, SignFileName);
                FlagEntity jsonobj = SimpleJsonUtil.SimpleJsonInstance.DoDe<FlagEntity>(filePath);
                if (jsonobj != null && jsonobj.IsReady)
                {
                    jsonobj.IsReady = false;
                    // Unlike ClearAppFiles, IsFailure is set to false, which only withdraws the
                    // ready state.
                    jsonobj.IsFailure = false;
                    SimpleJsonUtil.SimpleJsonInstance.DoSe(filePath, jsonobj);
                }


                // Only the Downloads subfolder is removed; the rest of the app data stays.
                string pathName = SimpleJsonUtil.SimpleJsonInstance.APP_DATA_DIR_PATH + Path.DirectorySeparatorChar + @"Downloads";
                if (Directory.Exists(pathName))
                {
                    Directory.Delete(pathName, true);
                }

            }
            catch (Exception e)
            {
                Debug.Print("UpdateModel->ClearUpdateFile exception");
            }
        }

        //checked data, read by the update window
        public static AppEntity Current { get; private set; }

        public static bool CheckData(AppEntity data)
        {
            // All four paths or values must be non-empty; null data is also rejected.
            if (data == null || string.IsNullOrEmpty(data.DownloadURL) || string.IsNullOrEmpty(data.Md5FilePath)
                || string.IsNullOrEmpty(data.UploadRootPath) || string.IsNullOrEmpty(data.Version))
            {
                return false;
            }
            // Creates the unpack folder if it is missing. Current is set only after the checks
            // pass, so a rejected AppEntity leaves the earlier value in place.
            Directory.CreateDirectory(data.UploadRootPath);
            Current = data;
            return true;
        }

        public static void KillProcess(System.Collections.Generic.List<string> names)
        {
            // A null list is treated as empty.
            foreach (string name in names ?? new System.Collections.Generic.List<string>())
            {
                // GetProcessesByName takes names without an extension, so "app.exe" becomes "app";
                // every process with that name is targeted.
                foreach (Process p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name)))
                {
                    try
                    {
                        p.Kill();
                        // Waits up to 5000 ms for each process. A failure is logged and the loop
                        // goes on with the next process.
                        p.WaitForExit(5000);
                    }
                    catch (Exception e)
                    {
                        Debug.Print("UpdateModel->KillProcess " + e.Message);
                    }
                }
            }
        }
    }
}
