/*
 * Holds the settings for a local gateway channel. Newtonsoft attributes map each property to a
 * snake_case JSON key, so one JSON object deserializes straight into this class. Nested objects
 * carry proxy, forward, relay, target and profile data. The helper methods at the end read the
 * parsed values: forwarded credentials come from proxy_info, the forwarded port from
 * forward_listen_port, and IsRestart from retry_mode.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
	public class LocalGatewayConfig
	{
		/// <summary>
		/// Kept as a raw JArray, so the shape of its elements is not checked at deserialization and
		/// readers must index the tokens themselves.
		/// </summary>
		[JsonProperty("new_epoch_options")]
		public JArray NewEpochOptions { get; set; }

		[JsonProperty("inbound_process_path")]
		public JArray InboundProcessPath { get; set; }

		[JsonProperty("web_server_port")]
		public int WebServerPort { get; set; }

		[JsonProperty("web_server_token")]
		public string WebServerToken { get; set; }

		/// <summary>
		/// Distinct from ForwardListenPort below; GetForwardedPort reads only that one.
		/// </summary>
		[JsonProperty("proxy_listen_port")]
		public int ProxyListenPort { get; set; }

		[JsonProperty("proxy_info")]
		public LocalProxyInfo LocalProxyInfo { get; set; }

		[JsonProperty("forward_listen_port")]
		public int ForwardListenPort { get; set; }

		[JsonProperty("forward_info")]
		public ForwardInfo ForwardInfo { get; set; }

		[JsonProperty("proxy_ip_location_info")]
		public ProxyInfo ProxyIpLocationInfo { get; set; }

		[JsonProperty("relay_info")]
		public RelayInfo RelayInfo { get; set; }

		[JsonProperty("log_level")]
		public string LogLevel { get; set; }

		[JsonProperty("log_path")]
		public string LogPath { get; set; }

		[JsonProperty("retry_mode")]
		public int RetryMode { get; set; }

		[JsonProperty("debug_mode")]
		public bool DebugMode { get; set; }

		[JsonProperty("v2Ray_config")]
		public string V2rayConfig { get; set; }

		[JsonProperty("v2Ray_proc_path")]
		public string V2rayProcPath { get; set; }

		/// <summary>
		/// Has no JsonProperty, so Newtonsoft matches it under its C# name rather than a snake_case
		/// key.
		/// </summary>
		public bool Success { get; set; }

		[JsonProperty("target_proxy_info")]
		public TargetProxyInfo TargetProxyInfo { get; set; }

		[JsonProperty("user_profile")]
		public UserProfile UserProfile { get; set; }

		/// <summary>
		/// Has no initializer, so it stays null when the key is absent.
		/// </summary>
		[JsonProperty("spare_proxy_infos")]
		public List<SpareProxyInfo> SpareProxyInfoArr { get; set; }

		[JsonProperty("local_dns_domain_mapping")]
		public string LocalDnsDomainMapping { get; set; }

		[JsonProperty("quicken_list")]
		public string QuickenList { get; set; }

		[JsonProperty("quicken_proxy_infos")]
		public string QuickenProxyInfos { get; set; }

		[JsonProperty("quicken_region")]
		public string QuickenRegion { get; set; }

		[JsonProperty("quicken_ips")]
		public string QuickenIps { get; set; }

		[JsonProperty("master_line_weight")]
		public string MasterLineWeight { get; set; }

		/// <summary>
		/// The key spells "switch" but the property names read "Swith"; callers must use the names
		/// as written.
		/// </summary>
		[JsonProperty("disable_auto_switch_line")]
		public bool DisableAutoSwithLine { get; set; }

		[JsonProperty("auto_switch_line_interval")]
		public int AutoSwithLineInterval { get; set; }

		[JsonProperty("local_dns")]
		public bool LocalDns { get; set; }

		/// <summary>
		/// These properties keep snake_case C# names that match their keys.
		/// </summary>
		[JsonProperty("auto_switch_line_url")]
		public string auto_switch_line_url { get; set; }

		[JsonProperty("unplug_network_interval")]
		public string unplug_network_interval { get; set; }

		[JsonProperty("env")]
		public string ENV { get; }

		/// <summary>
		/// A string here, while disable_auto_switch_line above is a bool; they are separate keys.
		/// </summary>
		[JsonProperty("lg_disable_auto_switch_line")]
		public string lg_disable_auto_switch_line { get; set; }

		[JsonProperty("lg_auto_switch_line_interval")]
		public int lg_auto_switch_line_interval { get; set; }

		[JsonProperty("lg_direct_master_coefficient")]
		public string lg_direct_master_coefficient { get; set; }

		[JsonProperty("lg_scheme_coefficient")]
		public string lg_scheme_coefficient { get; set; }

		[JsonProperty("lg_chain_coefficient")]
		public string lg_chain_coefficient { get; set; }

		[JsonProperty("lg_disable_auto_switch_line_ips")]
		public string lg_disable_auto_switch_line_ips { get; set; }

		[JsonProperty("lg_disable_auto_switch_line_regions")]
		public string lg_disable_auto_switch_line_regions { get; set; }

		[JsonProperty("enable_encrypt_transfer")]
		public bool EnableEncryptTransfer { get; set; }

		/// <summary>
		/// Kept as a raw JObject, so its entries are read as tokens.
		/// </summary>
		[JsonProperty("hosts")]
		public JObject Hosts { get; set; }

		[JsonProperty("local_remote_dns_server")]
		public string LocalRemoteDnsServer { get; set; }

		/// <summary>
		/// The null-conditional returns null instead of throwing when proxy_info was missing;
		/// GetForwardedPassword behaves the same way.
		/// </summary>
		public string GetForwardedUserName() { return LocalProxyInfo?.Username; }

		public string GetForwardedPassword() { return LocalProxyInfo?.Password; }

		/// <summary>
		/// Returns 0 when forward_listen_port was absent, since int properties default to 0.
		/// </summary>
		public int GetForwardedPort() { return ForwardListenPort; }

		/// <summary>
		/// retry_mode 1: the gateway asks the channel to (re)connect at once.
		/// </summary>
		public bool IsRestart() { return RetryMode == 1; }
	}
}
