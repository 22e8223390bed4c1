using System.ComponentModel;

namespace VirtualFile.Exceptions
{
    /// <summary>
    /// A placeholder call of the Cloud Filter API that failed, with the Win32 error.
    /// </summary>
    public class PlaceholderOperationException : System.IO.IOException
    {
        public PlaceholderOperationException(Win32Exception inner) : base(inner.Message, inner)
        {
            HResult = inner.NativeErrorCode;
        }
    }
}
