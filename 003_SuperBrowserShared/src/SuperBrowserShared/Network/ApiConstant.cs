namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Key and IV (Base64) of the special AES cipher: stand-in values of the right sizes (32 and 16
    /// bytes), not the vendor's.
    /// </summary>
    public static class ApiConstant
    {
        public const string Specialkey = "c3RhbmQtaW4ta2V5LWZvci1zcGVjaWFsLWFwaS0zMmI=";

        public const string Specialiv = "c3RhbmQtaW4taXYtMDAxNg==";
    }
}
