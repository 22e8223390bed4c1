namespace SuperBrowserShared
{
    /// <summary>
    /// Encodings a request address may be written in; each value is the encoding's code page.
    /// </summary>
    public enum UriEncodingName
    {
        /// <summary>ANSI_X3.4-1968, US-ASCII.</summary>
        AnsiX3_41968 = 20127
    }
}
