using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace vps
{
    public class RDPInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// IP地址
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 帐户
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Passwd { get; set; }
        /// <summary>
        /// 节点所属国家代码
        /// </summary>
        public string IpContry { get; set; }
        /// <summary>
        /// 中转IP
        /// </summary>
        public string TransferIP { get; set; }
        /// <summary>
        /// 中转端口
        /// </summary>
        public int TransferPort { get; set; }
        /// <summary>
        /// 入口节点ID
        /// </summary>
        public string StoreId { get; set; }
        /// <summary>
        /// 节点所属区域代码
        /// </summary>
        public string Region { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 剩余使用时间
        /// </summary>
        public int RemainTime { get; set; }
        public bool RequestApiOpen { get; set; } = true;

        public string TitleName => $"{UseIp()}[{Name}[{UsePort()}]]";
        public int UsePort()
        {
            // A transfer port above zero switches both address and port to the relay; TransferIP
            // is never checked, so a port without an IP yields a null address.
            if (TransferPort > 0)
            {
                return TransferPort;
            }

            return Port;
        }

        /// <summary>
        /// Must use the same test as UsePort so address and port always come from the same pair.
        /// </summary>
        public string UseIp()
        {
            if (TransferPort > 0)
            {
                return TransferIP;
            }

            return Ip;
        }
    }
}
