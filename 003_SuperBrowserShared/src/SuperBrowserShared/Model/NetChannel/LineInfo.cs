namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Settings for one network line: the target, whether it is a peer or server line, and how to
    /// connect to it.
    /// </summary>
    public class LineInfo
    {
        /// <summary>
        /// IP ,Domain or resourceID(CDT-Auto-LA ...)
        /// </summary>
        private string mLine;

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

        public string Line { get => mLine; set => mLine = value; }
        public int LineType { get => mLineType; set => mLineType = value; }
        public int ConnectType { get => mConnectType; set => mConnectType = value; }
        public string FrpProxy { get => mFrpProxy; set => mFrpProxy = value; }

        #endregion



    }
}
