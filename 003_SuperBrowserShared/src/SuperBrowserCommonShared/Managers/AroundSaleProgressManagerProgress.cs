namespace SuperBrowserCommonShared.Managers
{
    public static class AroundSaleProgressManagerProgress
    {
        /// <summary>The after-sale progress service of the signed-in company; reset on each login.</summary>
        public static object AroundSaleProgressServiceSelf { get; set; }
    }
}
