/*
 * Shape of the checksum JSON: the expected MD5 of Bundle.zip, and one MD5 for each unpacked file
 * by relative name.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using Newtonsoft.Json;

namespace WinSuperBrowserShared.Model.Updater
{
    public class FileMd5Entity
    {
        public class FilesItem
        {
            public string Md5 { get; set; }
            public string FileName { get; set; }
        }

        public string zipmd5 { get; set; }
        
        public List<FilesItem> files { get; set; }

    }


   
}
