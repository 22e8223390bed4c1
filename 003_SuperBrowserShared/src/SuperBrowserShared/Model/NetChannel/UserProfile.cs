/*
 * Carries the identity of a browser user for JSON exchange: machine code, user, store and company
 * IDs and browser version, all as strings under snake_case keys.
 */
using Newtonsoft.Json;

namespace SuperBrowserShared.Model.NetChannel
{
    public class UserProfile
    {
        private string _machineCode;

        [JsonProperty("machine_code")]
        public string MachineCode { get => _machineCode; set => _machineCode = value; }

        private string _userId;

        [JsonProperty("user_id")]
        public string UserId { get => _userId; set => _userId = value; }

        private string _storeId;

        [JsonProperty("store_id")]
        public string StoreId { get => _storeId; set => _storeId = value; }

        private string _companyId;

        [JsonProperty("company_id")]
        public string CompanyId { get => _companyId; set => _companyId = value; }


        /// <summary>
        /// Browser version is plain text, so no format is checked here.
        /// </summary>
        private string _browserVersion;

        [JsonProperty("browser_version")]
        public string BrowserVersion { get => _browserVersion; set => _browserVersion = value; }
    }
}
