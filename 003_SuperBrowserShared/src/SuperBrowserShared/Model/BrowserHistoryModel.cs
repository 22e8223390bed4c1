/*
 * Loads browser history through the provider passed to the constructor: GetHistory reads the
 * provider's local history file path and, when one is set, hands it to the Chrome or Firefox
 * initializer chosen by the provider's concrete type.
 */
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model;
using SuperBrowserShared.Helper;

namespace SuperBrowserShared.Model
{
    internal class BrowserHistoryModel
    {
        readonly object TAG;

        /// <summary>
        /// Held as object, so every use casts it back to IBrowserDataProvider, the only type the
        /// constructor accepts.
        /// </summary>
        readonly object dataProvider;

        public BrowserHistoryModel(IBrowserDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            TAG = Application.TAG.GetTAG("BrowserHistoryModel");
        }

        /// <summary>
        /// Reports success with a null msg on every path, including an unset history file or a
        /// provider that is neither ChromeModel nor FireFoxModel.
        /// </summary>
        public bool GetHistory(out string msg)
        {
            if (((IBrowserDataProvider)dataProvider).localHistoryFile != null)
            {
                if (dataProvider is ChromeModel)
                {
                    InitChromeHistory(((IBrowserDataProvider)dataProvider).localHistoryFile);
                }
                else if (dataProvider is FireFoxModel)
                {
                    InitFirefoxHistory(((IBrowserDataProvider)dataProvider).localHistoryFile);
                }
            }
            msg = null;
            return true;
        }

        private void InitChromeHistory(string srcFilePath)
        {
        }

        private void InitFirefoxHistory(string srcFilePath)
        {
        }

        public bool UploadHistory()
        {
            return true;
        }
        private string GetChromeHistoryUploadFile()
        {
            return null;
        }

        private string GetFirefoxHistoryUploadFile()
        {
            return null;
        }
    }
}
