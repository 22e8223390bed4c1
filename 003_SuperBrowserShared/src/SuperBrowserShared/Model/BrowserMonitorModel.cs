/*
 * Groups the state for watching one browser: a data provider handed to the constructor, a list of
 * strings, two thread-safe maps with string keys, a started flag and an IP string, with entry
 * points for browser start, dispose and page start.
 */
using SuperBrowserCommonShared.Browser;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SuperBrowserShared.Model
{
    public class BrowserMonitorModel
    {
        /// <summary>
        /// Readonly, so like the list and both maps below it can be assigned only in the
        /// constructor.
        /// </summary>
        private readonly IBrowserDataProvider dataProvider;
        private readonly List<string> uploadBrowsingHistoryList;
        /// <summary>
        /// 浏览器系统插件ID列表
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> sysPluginIdMap;
        /// <summary>
        /// Maps each string key to a name; ConcurrentDictionary allows several threads to read and
        /// write it without outside locking.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> sysPluginNameMap;
        private bool isBrowserStart;
        private string originalIp;

        public BrowserMonitorModel(IBrowserDataProvider dataProvider)
        {
           
        }
        
        private void InitSysPluginIdMap()
        {
           
        }
        public void OnBrowserStart(string originalIp)
        {
           
        }
        public void OnBrowserDispose()
        {
           
        }

        public void OnPageStarted(string url)
        {
          
        }

        private void aws(string item)
        {

        }
    }
}
