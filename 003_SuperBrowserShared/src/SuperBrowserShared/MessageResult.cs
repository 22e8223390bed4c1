namespace SuperBrowserShared
{
    /// <summary>
    /// Outcome of an HTTP call.
    /// </summary>
    public class MessageResult
    {
        public bool IsSuccess { get; set; }
    }
}
