namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// 一个已安装内核的信息
    /// </summary>
    public interface ICoreInfo
    {
    }
}
