namespace Localization
{
    /// <summary>
    /// How JObjectExtensions.MergeA treats a property present in both objects.
    /// </summary>
    public enum JsonMergeSetting
    {
        /// <summary>
        /// The appended value replaces the existing one; nested objects are merged.
        /// </summary>
        OverWrite
    }
}
