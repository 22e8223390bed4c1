namespace VirtualFile.Windows.Local
{
    internal static class ServiceConstants
    {
        /// <summary>
        /// Root of the virtual drive (the sync root) that placeholders are made under; set when an engine starts.
        /// </summary>
        internal static string VirtualDriveRoot { get; set; }
    }
}
