namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Where a V100 exchange carries its TEA-wrapped session key: SECKEY in the request body,
    /// SECKEY_INDEX as the response header.
    /// </summary>
    public static class V100SecKeyDefine
    {
        public const string SECKEY = "seckey";

        public const string SECKEY_INDEX = "Seckey";
    }
}
