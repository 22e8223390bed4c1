using System;

namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// Marks a module method that pages may call through the host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class NativeMethodAttribute : Attribute
    {
    }
}
