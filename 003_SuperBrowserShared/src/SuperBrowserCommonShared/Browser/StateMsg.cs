/*
 * Builds a code-to-text map once, by reflection over the constants in ResultState, so an
 * open-result code can be turned into its Description text. GetOpenResultMsg returns an empty
 * string for codes not in the map.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// 状态信息
    /// </summary>
    public class StateMsg
    {
        /// <summary>
        /// 返回数据
        /// </summary>
        private static Dictionary<int, string> resultMsgMap;
        /// <summary>
        /// 打开环境返回值
        /// </summary>
        private static Dictionary<int, string> OpenResultMap { get; set; }
        /// <summary>
        /// 获取返回码
        /// </summary>
        /// <returns></returns>
        private static Dictionary<int, string> GetResult()
        {
            // GetValue(null) reads each const; ToDictionary needs distinct values, which the codes
            // from -4 to 16 are, and a field without Description maps to "".
            return typeof(ResultState).GetFields().ToDictionary(e => (int)e.GetValue(null), e =>
            {
                foreach (DescriptionAttribute m in e.GetCustomAttributes(typeof(DescriptionAttribute), false))
                {
                    return m.Description;
                }
                return "";
            });
        }
        /// <summary>
        /// 获取返回结果
        /// </summary>
        public static string GetOpenResultMsg(int code)
        {
            // Unknown codes such as 17 give "".
            if (StateMsg.resultMsgMap.ContainsKey(code))
            {
                return StateMsg.resultMsgMap[code];
            }
            return "";
        }
        static StateMsg()
        {
            resultMsgMap = GetResult();
        }
    }
}
