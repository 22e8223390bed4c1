using System;

namespace VirtualFile
{
    /// <summary>
    /// The Cloud Filter placeholder state (CF_PLACEHOLDER_STATE) under the names the files use. Unknown is
    /// the state of an item that is no placeholder (NO_STATES).
    /// </summary>
    [Flags]
    public enum PlaceholderState : uint
    {
        Unknown = 0,
        Placeholder = 0x1,
        SyncRoot = 0x2,
        EssentialPropPresent = 0x4,
        InSync = 0x8,
        Partial = 0x10,
        PartiallyOnDisk = 0x20,
        Invalid = 0xffffffff
    }
}
