/*
 * Holds a static method that does nothing and returns immediately, never inlined.
 */
namespace VirtualFile.Interface
{
    class Magic
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Karma()
        {
            return;
        }
    }
}
