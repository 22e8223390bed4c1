namespace SuperBrowserCommonShared.Native
{
    /// <summary>
    /// 进程间通信服务，由宿主通过 CommonNativeIMP.Init 注册
    /// </summary>
    public interface IIPC
    {
    }
}
