namespace VirtualFile.Common.Windows
{
    public partial class Logger
    {
        /// <summary>
        /// Off unless set; lock traces of ClientNotificationsWindows are written only when on.
        /// </summary>
        public bool IsAdminLogEnabled { get; set; }

        public string Tag => componentName;
    }
}
