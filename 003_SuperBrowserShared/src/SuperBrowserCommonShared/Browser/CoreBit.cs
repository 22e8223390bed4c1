namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// 内核位数
    /// </summary>
    public enum CoreBit
    {
        /// <summary>
        /// Undefined = 0 is the value of an unset field; X86 is 1 and X64 is 2.
        /// </summary>
        Undefined = 0,
        X86,
        X64,
    }
}
