namespace SuperBrowserCommonShared.Networks
{
    /// <summary>
    /// The values are explicitly 0 and 2. No member has 1, so casting a raw status of 1 gives an
    /// unnamed value.
    /// </summary>
    public enum PbxUserStatusEnum
    {
        PbxUserStop = 0,
        PbxUserActiveStop = 2
    }
}
