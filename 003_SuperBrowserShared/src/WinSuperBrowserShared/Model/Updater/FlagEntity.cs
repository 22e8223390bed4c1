/*
 * Persisted update flag: which version was marked ready, when, in which mode, and whether it
 * failed.
 */
using System;
using System.Reflection.Emit;
using Newtonsoft.Json;

namespace WinSuperBrowserShared.Model.Updater
{
    public class FlagEntity
    {
        public DateTime EditTime { get; set; }
        public string Version { get; set; }
        public bool IsReady { get; set; }
        public Mode Mode { get; set; }
        public bool IsFailure { get; set; }
       
    }
}
