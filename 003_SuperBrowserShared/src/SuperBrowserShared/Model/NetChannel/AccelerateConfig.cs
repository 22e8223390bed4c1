namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The acceleration line a profile's connection goes through.
    /// </summary>
    public class AccelerateConfig
    {
        public string Name { get; set; }
    }
}
