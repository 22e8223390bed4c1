/*
 * Holds the settings and progress of one update: where the checksum file, download and unpack
 * folder are, the target version and change log, the processes to stop, and a Status code taken
 * from UploadStatus.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace WinSuperBrowserShared.Model.Updater
{
    public class AppEntity
    {
        public bool forceUpgrade
        {
            // True only when Status equals ready (3) and the mode is not Single; for example,
            // Status 3 with Mode.Client gives true, and Status 1 gives false in any mode.
            get { return Status ==(int) UploadStatus.ready && UpdateMode != Mode.Single; }
            set { }
        }

        //模式
        public Mode UpdateMode { get; set; }
        public string Md5FilePath { get; set; }
        public string DownloadURL { get; set; }
        public string UploadRootPath { get; set; }

        public string UpgradeFile { get; set; }
        public List<string> KillProcesList;
        public string Version { get; set; }
        public string ChangeLog { get; set; }

        public int Status { get; set; }
        public string Cmdline { get; set; }
        public string BaseDirectory { get; set; }
        public string appName { get; set; }
        //语言
        public string Lan { get; set; }

        /// <summary>
        /// Negative values mark failures and positive values mark progress, while getInfo is 9.
        /// Status is held as an int, so compare it against these values through a cast.
        /// </summary>
        public enum UploadStatus
        {
            getInfo = 9, //getInfo
            downloading = 0, //downloading
            downloadError = -1, //download error
            downloaded = 1, //downloaded

            checkFile = 2, //md5 ok
            checkFileError = -2,//md5 fail
            ready = 3,//ready
            cannotWrite = -3,//can not write
        }
    }
}
