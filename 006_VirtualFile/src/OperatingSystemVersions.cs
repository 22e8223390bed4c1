namespace VirtualFile
{
    /// <summary>
    /// Windows builds, by their build number.
    /// </summary>
    public enum OperatingSystemVersions
    {
        Windows10Version1709 = 16299,
        Windows10Version1803 = 17134
    }
}
