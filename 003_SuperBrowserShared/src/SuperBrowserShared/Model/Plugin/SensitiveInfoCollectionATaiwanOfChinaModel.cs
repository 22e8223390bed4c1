using System.Collections.Generic;

namespace SuperBrowserShared.Model.Plugin
{
    // 账号的全局扩展：内置插件列表里的普通插件
    public class SensitiveInfoCollectionATaiwanOfChinaModel
    {
        public static readonly SensitiveInfoCollectionATaiwanOfChinaModel Instance = new SensitiveInfoCollectionATaiwanOfChinaModel();

        public List<string> GetGlobalExtension(string userId)
        {
            // userId is not consulted. FindAll returns a new list without nulls, so changing it
            // leaves the config list as it was.
            return PluginConfig.GetNormalPlugInList().FindAll(name => name != null);
        }
    }
}
