using System.Drawing;
using System.Windows.Forms;

namespace SuperBrowserCommonShared.Helpers
{
    public static class WinformHelpers
    {
        public static Rectangle GetWorkingArea()
        {
            // Rectangle.Empty when no primary screen is reported.
            return Screen.PrimaryScreen?.WorkingArea ?? Rectangle.Empty;
        }
    }
}
