using System.Collections.Concurrent;

namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// 各公司的登录 skey（登出时带上，防互踢）与公司回登记录（用户+公司 → 登录回复）
    /// </summary>
    public class SystemManager
    {
        private static readonly SystemManager instance = new SystemManager();

        private readonly ConcurrentDictionary<string, string> companyLoginInfo = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> companyBackLogin = new ConcurrentDictionary<string, string>();

        public static SystemManager Instance()
        {
            return instance;
        }

        public void SetCompanyLoginInfo(string companyId, string skey)
        {
            // Null ids and skeys are stored as empty text. A lookup with no entry also gives empty
            // text, so an unset skey and an empty one read alike.
            companyLoginInfo[companyId ?? ""] = skey ?? "";
        }

        public string GetCompanyLoginInfo(string companyId)
        {
            return companyLoginInfo.TryGetValue(companyId ?? "", out string skey) ? skey : "";
        }

        public void AddCompanyBackLogin(string userName, string companyId, string loginKey)
        {
            // Keyed by user and company joined with '|', e.g. user "a" and company "7" give "a|7".
            companyBackLogin[userName + "|" + companyId] = loginKey;
        }

        public string GetCompanyBackLogin(string userName, string companyId)
        {
            return companyBackLogin.TryGetValue(userName + "|" + companyId, out string loginKey) ? loginKey : "";
        }

        /// <summary>
        /// The company's login went through: its back-login record is done with.
        /// </summary>
        public void DealLoginSuccess(string companyId, string preSkey, string loginKey)
        {
            // Removes every user's record for the company. Matching on "|" plus the id means
            // company "7" removes "a|7" but not "a|17". Removing while looping is allowed because
            // Keys returns a snapshot.
            foreach (var key in companyBackLogin.Keys)
                if (key.EndsWith("|" + companyId))
                    companyBackLogin.TryRemove(key, out _);
        }

        /// <summary>
        /// The company's session was lost: its skey no longer holds.
        /// </summary>
        public void KickedOut(string companyId)
        {
            // Only the skey is dropped; the company's back-login records stay.
            companyLoginInfo.TryRemove(companyId ?? "", out _);
        }
    }
}
