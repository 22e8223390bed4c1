/*
 * Declares an empty class with no fields, methods or behaviour of its own.
 */
namespace SuperBrowser.Helper
{
    public class MainThreadHelpers
    {
    }
}
