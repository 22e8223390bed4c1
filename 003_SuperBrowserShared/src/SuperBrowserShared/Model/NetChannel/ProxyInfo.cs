/*
 * Holds one proxy line's settings as read from JSON through Newtonsoft property names: the address
 * and credentials for plain socks5, http or tunnel use, group-line account data, and the extra
 * options for SSL, SSH, WebSocket, V2Ray, VLESS and Shadowsocks transports. The Port getter works
 * out an effective port by falling back to the string-typed SslPort, WsPort and SshPort when the
 * stored port is zero. ToUriString joins Scheme, escaped credentials, Ip and that resolved Port
 * into a connection URI. Many of the Is* flags are strings rather than booleans, so their values
 * are read as text.
 */
#region Using Directives

using Newtonsoft.Json;

#endregion

namespace SuperBrowserShared.Model.NetChannel
{
    public class ProxyInfo
    {
        /// <summary>
        /// Starts at 0, so an instance whose port is never set uses the fallback in the Port
        /// getter. Because the field is nullable, a JSON null stores null, which is not equal to 0
        /// and so skips that fallback.
        /// </summary>
        private int? port = 0;
        private string ipValue;
        private string transferHostToIp;
        private string sslPortValue;

        /// <summary>
        /// 代理Id
        /// </summary>
        [JsonProperty("proxy_id")]
        public int ProxyId { get; set; } = 0;

        /// <summary>
        /// Lets Newtonsoft.Json create an empty instance and then fill its properties from the
        /// mapped JSON names.
        /// </summary>
        public ProxyInfo()
        {
        }

        /// <summary>
        /// Goes through the property setters, so the given port lands in the backing field. Passing
        /// 0 still lets the getter fall back to the SSL, WS or SSH port.
        /// </summary>
        public ProxyInfo(string scheme, string ip, int port, string username, string password)
        {
            Scheme = scheme;
            Ip = ip;
            Port = port;
            Username = username;
            Password = password;
        }

        /// <summary>
        /// 代理协议（helper 代理：socks5、tunnel、http）
        /// </summary>
        [JsonProperty("scheme")]
        public string Scheme { get; set; }

        /// <summary>
        /// 是否允许切换备用代理
        /// </summary>
        [JsonProperty("is_proxy_switch")]
        public bool IsProxySwitch { get; set; }

        /// <summary>
        /// scheme://username:password@ip:port
        /// </summary>
        public string ToUriString()
        {
            // The auth part is added only when Username is non-empty. Both parts are
            // percent-escaped, and a null Password becomes an empty string, so a user with no
            // password still gets the "user:@" form.
            var auth = string.IsNullOrEmpty(Username) ? "" : System.Uri.EscapeDataString(Username) + ":" + System.Uri.EscapeDataString(Password ?? "") + "@";
            return Scheme + "://" + auth + Ip + ":" + Port;
        }

        /// <summary>
        /// 线路机房(国家)，组账号、密码、令牌和套餐 (group lines)
        /// </summary>
        [JsonProperty("idc")]
        public string IDC { get; set; }
        /// <summary>
        /// Account, Pwd, Token, Package, SubPackage and AndroidPackage hold the group-line data
        /// named in the comment above. No method in this class reads them.
        /// </summary>
        [JsonProperty("account")]
        public string Account { get; set; }
        [JsonProperty("pwd")]
        public string Pwd { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("package")]
        public string Package { get; set; }
        [JsonProperty("sub_package")]
        public string SubPackage { get; set; }
        [JsonProperty("android_package")]
        public string AndroidPackage { get; set; }

        /// <summary>
        /// 代理类型
        /// </summary>
        [JsonProperty("proxy_type")]
        public string ProxyType { get; set; }

        /// <summary>
        /// 代理Ip 
        /// </summary>
        [JsonProperty("ip")]
        public string Ip { get; set; }

        /// <summary>
        /// 代理NatIp
        /// </summary>
        [JsonProperty("nat_ip")]
        public string NatIp { get; set; }

        /// <summary>
        /// 代理TransferIp
        /// </summary>
        [JsonProperty("transfer_ip")]
        public string TransferIp { get; set; }

        /// <summary>
        /// 代理端口
        /// </summary>
        [JsonProperty("port")]
        public int? Port
        {
            // Stores the value without checking it. Assigning 0 turns the getter's fallback back
            // on, and assigning null turns it off.
            set { port = value; }
            get
            {
                // The fallback runs only when the stored value is exactly 0. A positive or null
                // value is returned unchanged.
                if (port == 0)
                {
                    // Tries SslPort, then WsPort, then SshPort, and the first one that parses to a
                    // positive number wins. If parsing fails, the out value is 0, so text that is
                    // not a number is skipped. Example: port 0, SslPort "abc", WsPort "8443"
                    // returns 8443 without reading SshPort.
                    var i = int.TryParse(SslPort, out var sslPort);
                    if (sslPort > 0)
                    {
                        return sslPort;
                    }

                    i = int.TryParse(WsPort, out sslPort);
                    if (sslPort > 0)
                    {
                        return sslPort;
                    }

                    i = int.TryParse(SshPort, out sslPort);
                    if (sslPort > 0)
                    {
                        return sslPort;
                    }
                }

                // Reached when the stored port is non-zero or null, or when none of the three
                // string ports gave a positive number. In that last case the result is still 0.
                return port;
            }
        }

        /// <summary>
        /// 代理类型http,https,socks5
        /// </summary>
        [JsonProperty("ptype")]
        public string PType { get; set; }

        /// <summary>
        /// 代理地区
        /// </summary>
        [JsonProperty("region")]
        public string Region { get; set; }

        /// <summary>
        /// 代理国家
        /// </summary>
        [JsonProperty("country")]
        public string Country { get; set; }

        /// <summary>
        /// 代理SSL Http 加密端口
        /// </summary>
        [JsonProperty("ssl_port")]
        public string SslPort { get; set; }

        /// <summary>
        /// Reads SslPort as a number without changing anything. A null, empty or non-numeric
        /// SslPort gives 0, because the out value of a failed TryParse is 0. Unlike Port, it has no
        /// JSON mapping and no fallback.
        /// </summary>
        public int SslPortInt
        {
            get
            {
                var i = int.TryParse(SslPort, out var sslPort);
                return sslPort;
            }
        }

        /// <summary>
        /// 代理SSL 证书数据
        /// </summary>
        [JsonProperty("ssl_cert_data")]
        public string SslCertData { get; set; }

        /// <summary>
        /// 代理SSH 端口
        /// </summary>
        [JsonProperty("ssh_port")]
        public string SshPort { get; set; }

        /// <summary>
        /// 代理SSH 用户名
        /// </summary>
        [JsonProperty("ssh_username")]
        public string SshUsername { get; set; }

        /// <summary>
        /// 代理SSH 密码
        /// </summary>

        [JsonProperty("ssh_password")]
        public string SshPassword { get; set; }

        /// <summary>
        /// 代理WS端口
        /// </summary>
        [JsonProperty("ws_port")]
        public string WsPort { get; set; }

        /// <summary>
        /// 代理WS主机
        /// </summary>
        [JsonProperty("ws_host")]
        public string WsHost { get; set; }

        /// <summary>
        /// 代理WS证书
        /// </summary>
        [JsonProperty("ws_cert")]
        public string WsCert { get; set; }

        /// <summary>
        /// 代理WS密码
        /// </summary>
        [JsonProperty("ws_password")]
        public string WsPassword { get; set; }

        /// <summary>
        /// 是否是Ws代理
        /// </summary>
        [JsonProperty("is_ws_proxy")]
        public string IsWsProxy { get; set; }

        /// <summary>
        /// 是否是ssh代理
        /// </summary>
        [JsonProperty("is_ssh_proxy")]
        public string IsSshProxy { get; set; }

        /// <summary>
        /// 是否是Ssl代理
        /// </summary>
        [JsonProperty("is_ssl")]
        public string IsSslProxy { get; set; }

        /// <summary>
        /// 代理证书
        /// </summary>
        [JsonProperty("cert_data")]
        public string CertData { get; set; }

        /// <summary>
        /// socks5代理用户名
        /// </summary>
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        /// socks5代理密码
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// 是否是V2Ray代理
        /// </summary>
        [JsonProperty("is_v2ray")]
        public string IsV2ray { get; set; }

        /// <summary>
        /// V2Ray代理配置
        /// </summary>
        [JsonProperty("v2ray_config")]
        public string V2rayConfig { get; set; }

        /// <summary>
        /// 代理连接方式是否是超级代理
        /// </summary>
        [JsonProperty("is_superproxy")]
        public string IsSuperproxy { get; set; }

        /// <summary>
        /// 是否是vless代理
        /// </summary>
        [JsonProperty("is_vless")]
        public string IsVless { get; set; }

        /// <summary>
        /// vless证书
        /// </summary>
        [JsonProperty("vless_config")]
        public string VlessConfig { get; set; }

        /// <summary>
        /// 是否是shadowsocks代理
        /// </summary>
        [JsonProperty("shadowsocks_status")]
        public string IsShadowsocks { get; set; }


        /// <summary>
        /// shadowsocks配置文件
        /// </summary>
        [JsonProperty("shadowsocks_config")]
        public string ShadowsocksConfig { get; set; }


        /// <summary>
        /// 本地的DNS解析IP
        /// </summary>
        [JsonProperty("local_dns")]
        public int LocalDns { get; set; }

        /// <summary>
        /// 是否是动态代理
        /// </summary>
        [JsonProperty("is_dynamic")]
        public string IsDynamic { get; set; }

        /// <summary>
        /// 是否是自有VPS自建代理
        /// </summary>
        [JsonProperty("is_self_vps")]
        public string IsSelfVps { get; set; }

        /// <summary>
        /// 代理本地网关标识 
        /// </summary>
        [JsonProperty("local_gateway")]
        public string LocalGateway { get; set; }

        /// <summary>
        /// IP对应云平台的标识
        /// </summary>
        [JsonProperty("region_cloud_id")]
        public int RegionCloudId { get; set; }

        /// <summary>
        ///  集群和超级代理之间的传输是否启动加密传输
        /// </summary>
        [JsonProperty("is_open_encryption_mode")]
        public bool EnableEncryptTransfer { get; set; } = true;

        /// <summary>
        ///  代理的Host配置
        /// </summary>
        [JsonProperty("hosts_config")]
        public string Hosts { get; set; }

        /// <summary>
        /// 代理的DNS远程服务器解析地址
        /// </summary>
        [JsonProperty("remote_dns_address")]
        public string LocalRemoteDnsServer { get; set; } 

        /// <summary>
        /// A read-only view of the transferHostToIp field. It has no setter, so only code inside
        /// this class can change what it returns.
        /// </summary>
        public string TargetIp
        {
            get { return transferHostToIp; }
        }


        public bool UseSocks5Proxy()
        {
            return true;
        }

        public bool UseSshProxy()
        {
            return true;
        }

        public bool UseWsProxy()
        {
            return true;
        }

        public bool UseSslProxy()
        {
            return true;
        }

        public bool UseSuperproxy()
        {
            return true;
        }

        public bool UseV2RayProxy()
        {
            return true;
        }

        public bool UseVlessProxy()
        {
            return true;
        }

        public bool UseShadowsocksProxy()
        {
            return true;
        }

        public string GetScheme()
        {
            return null;
        }
    }
}
