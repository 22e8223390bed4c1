namespace SuperBrowserCommonShared.Native
{
    /// <summary>
    /// 系统信息服务，由宿主通过 CommonNativeIMP.Init 注册
    /// </summary>
    public interface INativeSysInfoHelper
    {
    }
}
