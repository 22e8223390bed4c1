using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Extention;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.Model;

namespace SuperBrowserShared.Networks
{
    public static class ErpGetConfig
    {
        /// <summary>
        /// The signed-in company's config from the ERP server ({"body":{…}}), or null.
        /// </summary>
        public static JObject GetCompanyConfig()
        {
            return ErpMasterHelper.GetResultFromErpServer("POST", ErpMasterHelper.ParseErpJsonParameter("Company", "get", "GetConfig",
                new JObject { { "companyId", UserModel.CompanyId } }), out _).Parse2JObject();
        }
    }
}
