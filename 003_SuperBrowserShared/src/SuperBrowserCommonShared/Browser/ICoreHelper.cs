namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// 由宿主注册（CommonNativeIMP.Init），按内核目录创建内核信息
    /// </summary>
    public interface ICoreHelper
    {
        /// <summary>
        /// Takes a core directory path; the result comes from whichever implementation the host
        /// registered.
        /// </summary>
        ICoreInfo CreateCoreInfo(string path);
    }
}
