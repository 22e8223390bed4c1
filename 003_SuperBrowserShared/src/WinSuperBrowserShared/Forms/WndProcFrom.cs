/*
 * Base form for message-receiving windows; its constructor makes it borderless, maximized and
 * topmost, with the size grip hidden.
 */
using System.Windows.Controls;
using System.Windows.Forms;

namespace WinSuperBrowserShared.Forms
{
    public class WndProcFrom : System.Windows.Forms.Form
    {
        public static readonly string TAG = "WndProcFrom";

        protected WndProcFrom()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WndProcFrom
            // 
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "WndProcFrom";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
