namespace WinSuperBrowserShared.Model.Updater
{
    //升级模式
    public enum Mode
    {
        //single program update, no forced restart
        Single,
        //client update, forced once ready
        Client,
    }
}
