namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The "code" of a vendor API answer.
    /// </summary>
    public enum BackApiCode
    {
        Success = 0
    }
}
