namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// TLS settings of a line (none are given in the first commit).
    /// </summary>
    public class V2RayTlS
    {
    }
}
