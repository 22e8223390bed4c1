namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// Carried in WindowScreenEndInfo.Type; CodeOrPwd is its only member.
    /// </summary>
    public enum ScreenEndType
    {
        CodeOrPwd
    }
}
