namespace SuperBrowserShared.Network
{
    /// <summary>
    /// HTTP method names in upper case, as sent on the wire.
    /// </summary>
    public static class CSharpHttpMethod
    {
        public const string Get = "GET";

        public const string Post = "POST";
    }
}
