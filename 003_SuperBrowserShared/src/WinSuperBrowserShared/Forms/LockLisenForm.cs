using System;

namespace WinSuperBrowserShared.Forms
{
    class LockLisenForm : WndProcFrom
    {
        private static readonly Object TAG;
        private int session_id;
        private IntPtr intPtr;
        public static Object instance = null;

        /// <summary>
        /// The constructor is private, so instances can only be created inside this class.
        /// </summary>
        private LockLisenForm() { }

        static LockLisenForm()
        {
            instance = null;
        }

        public static LockLisenForm GetInstance()
        {
            return null;
        }

        public void Close()
        {
        }

        /// <summary>
        /// Overriding DefWndProc lets this form see messages that reach default processing, which
        /// is where session lock notices would be picked up.
        /// </summary>
        protected override void DefWndProc(ref System.Windows.Forms.Message msg)
        {
        }
    }
}
