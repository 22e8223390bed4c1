namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 开启loading接口 (NativeIMP.CreateOpenLoadingWindow). Nothing implements it and no caller in
    /// the first commit uses a member of it.
    /// </summary>
    public interface IOpenLoading
    {
    }
}
