namespace SuperBrowserShared.Native
{
    /// <summary>
    /// cookies助手接口. Nothing implements it and no caller uses a member of it.
    /// </summary>
    public interface ICookiesHelpers
    {
    }
}
