/*
 * Carries the result of starting a network channel: how a client reaches the local or proxy
 * endpoint (scheme, address, port, credentials), the line it was built from, whether starting
 * failed and why, and extra JSON. NetChannelManager stores these per browser and reads its
 * endpoint lookups from them.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Model.NetChannel
{
    public class NetModel
    {
        /// <summary>
        /// The scheme text for a SOCKS5 proxy.
        /// </summary>
        public const string PROTOCOL_BASE_SOFTWARE_TYPE_SOCKS5 = "socks5";


        /// <summary>
        /// lock data connect
        /// </summary>
        private LineInfo mLineInfo;

        private string mTypeName;

        /**
         * proxy scheme
         */
        private string mScheme;

        /**
         * socket5 proxy username
         */
        private string mUsername;

        /**
         * socket5 proxy password
         */
        private string mPassword;

        /**
         * client connect local address
         */
        private string mIp;

        /**
         * client connect local port
         */
        private int mPort;

        /**
         * proxy or local
         */
        private int mType;

        /**
         * connect error info
         */
        private bool mIsError;
        private string mErrorMsg;

        /// <summary>
        /// Free-form extra data; NetChannelManager reads the "proxy_list", "hosts" and "Port" keys
        /// from it.
        /// </summary>
        private JObject mExtended;
        private AccelerateConfig mAccelerateConfig;

        #region Robust

        public LineInfo LineInfo { get => mLineInfo; set => mLineInfo = value; }
        public string TypeName { get => mTypeName; set => mTypeName = value; }
        public string Scheme { get => mScheme; set => mScheme = value; }
        public string Username { get => mUsername; set => mUsername = value; }
        public string Password { get => mPassword; set => mPassword = value; }
        public string Ip { get => mIp; set => mIp = value; }
        public int Port { get => mPort; set => mPort = value; }
        public int Type { get => mType; set => mType = value; }
        /// <summary>
        /// NetChannelManager keeps a model only when this is false, and sets it with ErrorMsg when
        /// starting throws.
        /// </summary>
        public bool IsError { get => mIsError; set => mIsError = value; }
        public string ErrorMsg { get => mErrorMsg; set => mErrorMsg = value; }
        public JObject Extended { get => mExtended; set => mExtended = value; }
        public AccelerateConfig AccelerateConfig { get => mAccelerateConfig; set => mAccelerateConfig = value; }
        /// <summary>
        /// "1": the group line is up.
        /// </summary>
        public string Status { get; set; }

        #endregion


        #region Constructor

        public NetModel()
        {

        }

        /// <summary>
        /// Requires result.LineInfo to be non-null, or this throws. The new LineInfo copies only
        /// Line, LineType, ConnectType and FrpProxy; ID, ProtocolType, SNI and lineLocationId are
        /// left unset.
        /// </summary>
        public NetModel(NetModel result)
        {
            // Line is assigned by reference, so both models share one dictionary.
            var lineInfo = new LineInfo
            {
                Line = result.LineInfo.Line,
                LineType = result.LineInfo.LineType,
                ConnectType = result.LineInfo.ConnectType,
                FrpProxy = result.LineInfo.FrpProxy
            };

            this.LineInfo = lineInfo;
            this.TypeName = result.TypeName;
            this.Scheme = result.Scheme;
            this.Username = result.Username;
            this.Password = result.Password;
            this.Ip = result.Ip;
            this.Port = result.Port;
            this.Type = result.Type;
            this.IsError = result.IsError;
            this.ErrorMsg = result.ErrorMsg;
            // The same JObject is shared, so a change made through either model shows in both.
            // Status is not copied.
            this.Extended = result.Extended;
            this.AccelerateConfig = result.AccelerateConfig;
        }

        #endregion

    }
}
