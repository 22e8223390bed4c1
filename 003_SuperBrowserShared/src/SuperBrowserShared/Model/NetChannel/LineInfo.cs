using System.Collections.Generic;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Settings for one network line: the target, whether it is a peer or server line, and how to
    /// connect to it.
    /// </summary>
    public class LineInfo
    {
        /// <summary>
        /// IP ,Domain or resourceID(CDT-Auto-LA ...); a group line: protocol (http, https, socks5, ssl, v2ray, ssh) -> its config
        /// </summary>
        private Dictionary<string, string> mLine;

        /// <summary>
        /// peer,server
        /// </summary>
        private int mLineType;

        /// <summary>
        /// direct,http,socket4,socket5,auto ...
        /// </summary>
        private int mConnectType;

        /// <summary>
        /// Left as given and copied unchanged by the NetModel copy constructor.
        /// </summary>
        private string mFrpProxy;



        #region Robust

        public Dictionary<string, string> Line { get => mLine; set => mLine = value; }
        public int LineType { get => mLineType; set => mLineType = value; }
        public int ConnectType { get => mConnectType; set => mConnectType = value; }
        public string FrpProxy { get => mFrpProxy; set => mFrpProxy = value; }

        #endregion

        /// <summary>
        /// A group line: its id (the key its working line has in GroupChannel's line map, e.g. "http"), the line id its
        /// servers are elected for, the TLS server name (ssl) and the line's location ids.
        /// </summary>
        public string ID { get; set; }
        public string ProtocolType { get; set; }
        public string SNI { get; set; }
        public Dictionary<string, string> lineLocationId { get; set; }



    }
}
