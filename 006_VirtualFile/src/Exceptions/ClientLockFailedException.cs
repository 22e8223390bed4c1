/*
 * Declares an IOException subtype whose one constructor passes a message and an inner exception to
 * the base.
 */
namespace VirtualFile.Exceptions
{
    public class ClientLockFailedException : System.IO.IOException
    {
        public ClientLockFailedException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
