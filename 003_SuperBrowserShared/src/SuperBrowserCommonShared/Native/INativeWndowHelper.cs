namespace SuperBrowserCommonShared.Native
{
    /// <summary>
    /// 窗口服务，由宿主通过 CommonNativeIMP.Init 注册
    /// </summary>
    public interface INativeWndowHelper
    {
    }
}
