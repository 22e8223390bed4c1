namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// An ssl group line's config (gost), read from the line's config JSON.
    /// </summary>
    public class GostConfig : BaseConfig
    {
    }
}
