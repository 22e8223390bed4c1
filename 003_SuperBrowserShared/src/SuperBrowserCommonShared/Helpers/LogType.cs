using System;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// Flags: File | Screen, value 3, asks for both.
    /// </summary>
    [Flags]
    public enum LogType
    {
        File = 1,
        Screen = 2,
    }
}
