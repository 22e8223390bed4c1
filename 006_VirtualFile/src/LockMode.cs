namespace VirtualFile
{
    public enum LockMode
    {
        Unlocked,
        /// <summary>
        /// Locked automatically while the file is open.
        /// </summary>
        Locked,
        /// <summary>
        /// Locked by the user; stays until unlocked by the user.
        /// </summary>
        Manual
    }
}
