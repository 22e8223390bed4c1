namespace SuperBrowserCommonShared
{
    /// <summary>
    /// Look-up of the product's hidden resource strings by number.
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// The encoded resource table is not recovered, so every look-up gives no text (null).
        /// </summary>
        public static object FindRs(int id)
        {
            return null;
        }
    }
}
