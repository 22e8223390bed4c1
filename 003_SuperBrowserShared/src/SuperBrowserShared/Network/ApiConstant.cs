namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Key and IV (Base64) of the special AES cipher. The vendor's values are not in the first
    /// commit; these are stand-in values of the right sizes (32 and 16 bytes).
    /// </summary>
    public static class ApiConstant
    {
        public const string Specialkey = "c3RhbmQtaW4ta2V5LWZvci1zcGVjaWFsLWFwaS0zMmI=";

        public const string Specialiv = "c3RhbmQtaW4taXYtMDAxNg==";
    }
}
