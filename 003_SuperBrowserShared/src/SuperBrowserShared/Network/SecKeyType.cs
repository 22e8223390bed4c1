namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Kind of key a decorator encrypts with.
    /// </summary>
    public enum SecKeyType
    {
        Special,
        V100,
        aes128GCM,
        ConnectConfig
    }
}
