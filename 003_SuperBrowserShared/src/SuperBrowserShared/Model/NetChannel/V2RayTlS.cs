namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// TLS settings of a line (the code gives none).
    /// </summary>
    public class V2RayTlS
    {
    }
}
