namespace SuperBrowserShared.Model.Plugin
{
    // 更新地址的类别
    public static class NetworkConst
    {
        public enum TcpType
        {
            /// <summary>
            /// Values are numbered from 1, so the enum's zero value names no type.
            /// </summary>
            KErrorRepairPluginUpdata = 1,
        }
    }
}
