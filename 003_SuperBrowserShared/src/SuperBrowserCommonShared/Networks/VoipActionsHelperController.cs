using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Extention;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserCommonShared.Networks
{
    public static class VoipActionsHelperController
    {
        /// <summary>
        /// Reports this user's PBX (phone) status to the ERP server; its reply, or null.
        /// </summary>
        public static JObject PbxIamOnline(string status, string extension, string msg)
        {
            return ErpMasterHelper.GetResultFromErpServer("POST", ErpMasterHelper.ParseErpJsonParameter("Pbx", "set", "IamOnline",
                new JObject { { "status", status }, { "extension", extension }, { "msg", msg } }), out _).Parse2JObject();
        }
    }
}
