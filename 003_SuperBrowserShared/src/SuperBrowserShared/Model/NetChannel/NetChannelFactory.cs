/*
 * Builds the network channel a browser uses from its proxy settings. No proxy gives a direct
 * channel; otherwise the proxy type, and for helper proxies also the scheme, selects a base
 * channel, an HTTP tunnel channel or an HTTP proxy channel, and every tunnel is built with
 * UseWithDebugger off. Super-proxy (sp) tunnels take their upstream host, port and credentials
 * from Configure.Current, either the configured super proxy or an entry of its spare proxy list.
 * Create gives the main channel and CreateBackUpChannel a backup one that uses the next spare
 * entry and sets IsTranChannel; Clear passes on to the channel classes.
 */
using SuperBrowserShared.Model.NetChannel.Channel;
using System;
using System.Collections.Generic;

namespace SuperBrowserShared.Model.NetChannel
{
    public class NetChannelFactory
    {


        /// <summary>
        /// Returns the main channel for one browser. With no proxy info the result is a direct
        /// channel and nothing else is read. Otherwise ProxyType decides; a null or unrecognized
        /// type falls to the default arm, so ProxyType "p", "abc" or null each give an HTTP proxy
        /// channel.
        /// </summary>
        public static NetChannelBase Create(ProxyInfo proxyInfo, string browserId, bool isIntermediary, List<string> exclude, LocalGatewayConfig localGatewayConfig, bool forceSuperProxy)
        {
            NetChannelBase channel = null;



            if (proxyInfo == null)
            {
                //直连模式
                channel = DirectChannel.NewDirectChannelInstance(browserId);
                return channel;
            }
            switch (proxyInfo.ProxyType)
            {
                case "http": //http隧道
                    {
                        var tunnelChannel = HttpTunnelChannel.NewHttpTunnelChannelInstance(browserId, proxyInfo);
                        tunnelChannel.UseWithDebugger = false;
                        channel = tunnelChannel;
                    }
                    break;
                case "socks5":
                    // socks5 takes only the browser id; proxyInfo is not passed to the channel
                    // here.
                    channel = NetChannelBase.NewBaseChannelInstance(browserId);
                    break;
                case "sp"://超级代理
                    // Without an intermediary the tunnel carries the spare-proxy switching
                    // settings; with one it must instead carry a local gateway config, and each
                    // branch sets only its own one of SpareProxyConfig and LocalGatewayConfig.
                    if (isIntermediary == false)
                    {
                        //需要进行隧道转换的情况
                        HttpTunnelChannel tunnelChannel = null;

                        // forceSuperProxy picks the single configured super proxy; otherwise the
                        // first spare proxy is used, so SpareProxies needs at least one entry or
                        // the index throws.
                        if (forceSuperProxy)
                        {
                            tunnelChannel = HttpTunnelChannel.NewHttpTunnelSuperProxyChannelInstance(browserId, proxyInfo,
                                Configure.Current.SuperProxyHost, Configure.Current.SuperProxyPort, Configure.Current.SuperProxyUserName, Configure.Current.SuperProxyPassword);
                        }
                        else
                        {
                            // Spare ports are strings, so Convert.ToInt32 turns "3128" into 3128;
                            // a non-numeric port throws FormatException and a null one gives 0.
                            tunnelChannel = HttpTunnelChannel.NewHttpTunnelSuperProxyChannelInstance(browserId, proxyInfo,
                                Configure.Current.SpareProxies[0].Ip, Convert.ToInt32(Configure.Current.SpareProxies[0].Port), Configure.Current.SpareProxies[0].Username, Configure.Current.SpareProxies[0].Password);
                        }
                        tunnelChannel.UseWithDebugger = false;
                        channel = tunnelChannel;

                        // IsProxySwitch comes from this proxy, while the current, spare and
                        // compete lists come from the global configuration.
                        channel.SpareProxyConfig = new SpareProxyConfig();
                        channel.SpareProxyConfig.IsProxySwitch = proxyInfo.IsProxySwitch;

                        channel.SpareProxyConfig.CurrentProxyInfos = Configure.Current.CurrentProxies;
                        channel.SpareProxyConfig.SpareProxyInfos = Configure.Current.SpareProxies;

                        channel.SpareProxyConfig.CompeteInfos = Configure.Current.CompeteInfos;

                    }
                    else
                    {
                        // The intermediary path needs a gateway config from the caller; a null one
                        // stops creation with an exception instead of returning a channel.
                        if (localGatewayConfig == null)
                        {
                            throw new Exception("超级隧道未本地化");
                        }

                        HttpTunnelChannel tunnelChannel = null;

                        if (forceSuperProxy)
                        {
                            tunnelChannel = HttpTunnelChannel.NewHttpTunnelSuperProxyChannelInstance(browserId, proxyInfo,
                                Configure.Current.SuperProxyHost, Configure.Current.SuperProxyPort, Configure.Current.SuperProxyUserName, Configure.Current.SuperProxyPassword);
                        }
                        else
                        {
                            tunnelChannel = HttpTunnelChannel.NewHttpTunnelSuperProxyChannelInstance(browserId, proxyInfo,
                                Configure.Current.SpareProxies[0].Ip, Convert.ToInt32(Configure.Current.SpareProxies[0].Port), Configure.Current.SpareProxies[0].Username, Configure.Current.SpareProxies[0].Password);
                        }
                        tunnelChannel.UseWithDebugger = false;
                        channel = tunnelChannel;

                        channel.LocalGatewayConfig = localGatewayConfig;
                    }
                    break;
                // helper proxies are split again by Scheme: socks5 and tunnel mirror the socks5
                // and http arms above, and any other scheme, including null, gets a plain HTTP
                // proxy channel.
                case "helper":

                    switch (proxyInfo.Scheme)
                    {
                        case "socks5":
                            channel = NetChannelBase.NewBaseChannelInstance(browserId);
                            break;
                        case "tunnel":
                            {
                                var tunnelChannel = HttpTunnelChannel.NewHttpTunnelChannelInstance(browserId, proxyInfo);
                                tunnelChannel.UseWithDebugger = false;
                                channel = tunnelChannel;
                            }
                            break;
                        default:
                            channel = HttpProxyChannel.NewHttpPorxyChannelInstance(browserId, proxyInfo);
                            break;
                    }
                    break;
                case "p":
                default:
                    {
                        channel = HttpProxyChannel.NewHttpPorxyChannelInstance(browserId, proxyInfo);
                        break;
                    }
            }
            return channel;
        }


        /// <summary>
        /// Builds a second channel for the same browser. Unlike Create it has no direct-channel
        /// case, so proxyInfo must not be null, and sp has no intermediary branch. Other proxy
        /// types give the same channel kinds as Create.
        /// </summary>
        public static NetChannelBase CreateBackUpChannel(ProxyInfo proxyInfo, string browserId, List<string> exclude, bool forceSuperProxy)
        {
            NetChannelBase channel = null;

            switch (proxyInfo.ProxyType)
            {
                case "http": //http隧道
                    {
                        var tunnelChannel = HttpTunnelChannel.NewHttpTunnelChannelInstance(browserId, proxyInfo);
                        tunnelChannel.UseWithDebugger = false;
                        channel = tunnelChannel;
                    }
                    break;
                case "socks5":
                    channel = NetChannelBase.NewBaseChannelInstance(browserId);
                    break;                
                case "sp"://超级代理
                    string _proxyHost, _proxyUserName, _proxyPassword;
                    int _proxyPort;


                    // The backup super-proxy tunnel uses the second spare proxy (index 1) where
                    // Create uses the first, so SpareProxies needs at least two entries unless
                    // forceSuperProxy is set; with it set both methods use the same super proxy.
                    if (forceSuperProxy)
                    {
                        _proxyHost = Configure.Current.SuperProxyHost;
                        _proxyPort = Configure.Current.SuperProxyPort;
                        _proxyUserName = Configure.Current.SuperProxyUserName;
                        _proxyPassword = Configure.Current.SuperProxyPassword;
                    }
                    else
                    {
                        var _proxyinfo = Configure.Current.SpareProxies[1];
                        _proxyHost = _proxyinfo.Ip;
                        _proxyPort = Convert.ToInt32(_proxyinfo.Port);
                        _proxyUserName = _proxyinfo.Username;
                        _proxyPassword = _proxyinfo.Password;
                    }

                    HttpTunnelChannel tunnelChannel1 = null;
 
                    tunnelChannel1 = HttpTunnelChannel.NewHttpTunnelSuperProxyChannelInstance(browserId, proxyInfo,
                        _proxyHost, _proxyPort, _proxyUserName, _proxyPassword);

                    tunnelChannel1.UseWithDebugger = false;
                    channel = tunnelChannel1;

                    channel.SpareProxyConfig = new SpareProxyConfig();
                    channel.SpareProxyConfig.IsProxySwitch = proxyInfo.IsProxySwitch;

                    channel.SpareProxyConfig.CurrentProxyInfos = Configure.Current.CurrentProxies;
                    channel.SpareProxyConfig.SpareProxyInfos = Configure.Current.SpareProxies;

                    channel.SpareProxyConfig.CompeteInfos = Configure.Current.CompeteInfos;
                    // IsTranChannel is set only on this backup path; it is the one field that
                    // tells this SpareProxyConfig apart from the one Create builds.
                    channel.SpareProxyConfig.IsTranChannel = true;
         
                    break;
                case "helper":

                    switch (proxyInfo.Scheme)
                    {
                        case "socks5":
                            channel = NetChannelBase.NewBaseChannelInstance(browserId);
                            break;
                        case "tunnel":
                            {
                                var tunnelChannel = HttpTunnelChannel.NewHttpTunnelChannelInstance(browserId, proxyInfo);
                                tunnelChannel.UseWithDebugger = false;
                                channel = tunnelChannel;
                            }
                            break;
                        default:
                            channel = HttpProxyChannel.NewHttpPorxyChannelInstance(browserId, proxyInfo);
                            break;
                    }
                    break;
                case "p":
                default:
                    {
                        channel = HttpProxyChannel.NewHttpPorxyChannelInstance(browserId, proxyInfo);
                        break;
                    }
            }
            return channel;
        }

        /// <summary>
        /// The factory keeps no state of its own; clearing means calling the static Clear of the
        /// base and direct channel classes whose New...Instance methods it uses.
        /// </summary>
        public static void Clear()
        {
            NetChannelBase.Clear();
            DirectChannel.Clear();
        }
    }
}
