/*
 * Classifies paths as Office lock or temporary files, which sync skips.
 */
namespace VirtualFile.Windows.Filter
{
    internal partial class MsOfficeFilterHelper
    {
        internal static bool AvoidSync(string path)
        {
            return IsMsOfficeLockFile(path) || IsMsOfficeTempFile(path);
        }


        internal static bool IsMsOfficeLocked(string path)
        {
            // Only a non-lock path equal to its own derived lock path yields false.
            if (false == IsMsOfficeLockFile(path) && path == GetLockPathFromMsOfficePath(path))
                return false;

            return true;
        }
    }
}
