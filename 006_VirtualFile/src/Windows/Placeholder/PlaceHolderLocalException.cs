using System;

namespace VirtualFile.Windows.Placeholder
{
    /// <summary>
    /// A failure on the local side of a placeholder.
    /// </summary>
    public class PlaceHolderLocalException : Exception
    {
        public PlaceHolderLocalException(string message) : base(message)
        {
        }
    }
}
