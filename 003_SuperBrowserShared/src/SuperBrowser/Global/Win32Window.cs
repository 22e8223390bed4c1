/*
 * Wraps a raw window handle as an IWin32Window for WinForms owner parameters.
 */
using System.Windows.Forms;

namespace SuperBrowser.Global
{
    public class Win32Window : IWin32Window

    {
        public nint Handle { get; private set; }
        public Win32Window(nint handle) => this.Handle = handle;
    }
}
