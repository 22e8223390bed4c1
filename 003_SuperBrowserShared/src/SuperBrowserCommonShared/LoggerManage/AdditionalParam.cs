namespace SuperBrowserCommonShared.LoggerManage
{
    public static class AdditionalParam
    {
        /// <summary>
        /// A const, so the value is compiled into the assemblies that use it.
        /// </summary>
        public const string KEY_UA_ID = "uaId";
    }
}
