using System.Collections;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// 一次登录的启动上下文：公司与其网络前后端口（按公司分配的本机空闲端口）
    /// </summary>
    public class LaunchContext
    {
        public string CompanyId { get; }
        public bool IsLogin { get; }
        public int NetBeforePort { get; }
        public int NetAfterPort { get; }
        public object UserMsg { get; set; }

        public LaunchContext(string companyId, bool isLogin)
        {
            CompanyId = companyId;
            IsLogin = isLogin;
            // The key includes the company id so each company's ports are looked up separately.
            NetBeforePort = PortHelper.GetUsablePort("net_before_" + companyId, 30000);
            // Depends on NetBeforePort, so this line must stay after the one above.
            NetAfterPort = PortHelper.GetUsablePort("net_after_" + companyId, NetBeforePort + 1);
        }

        public Hashtable ToHashtable()
        {
            // Keys are the property names, so renaming a property changes the key readers look up.
            return new Hashtable
            {
                { nameof(CompanyId), CompanyId }, { nameof(IsLogin), IsLogin }, { nameof(NetBeforePort), NetBeforePort },
                { nameof(NetAfterPort), NetAfterPort }, { nameof(UserMsg), UserMsg }
            };
        }
    }
}
