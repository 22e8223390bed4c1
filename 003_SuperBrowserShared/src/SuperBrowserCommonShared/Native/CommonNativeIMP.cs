/*
 * Holds one process-wide instance of each native service interface, so shared code can call
 * platform-specific implementations through interfaces alone. Init stores all eight services at
 * once and is the only writer, because every setter is private or reached only from Init. Until
 * Init runs, every getter returns null. The SQLite and core helpers are private and are used only
 * as factories behind OpenSQLLite and CreateCoreInfo.
 */
using SuperBrowserCommonShared.IPC;
using SuperBrowserCommonShared.Browser;
using System.Runtime.CompilerServices;

namespace SuperBrowserCommonShared.Native
{
    public class CommonNativeIMP
    {
        private static INativeCoreIPCChanne channe;
        private static INativeSysInfoHelper sysInfoHelper;
        private static INativeWndowHelper wndowHelper;
        private static INativeProgressHelper progressHelper;
        private static IRDPControllerFactory rdpControllerFactory;
        private static IIPC ipc;
        private static INativeSQLLite sQLLite;
        private static ICoreHelper coreHelper;

        public static INativeCoreIPCChanne IPCChanne
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return channe;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                channe = value;
            }
        }

        public static INativeSysInfoHelper SysInfoHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sysInfoHelper;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                sysInfoHelper = value;
            }
        }

        public static INativeWndowHelper WndowHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wndowHelper;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                wndowHelper = value;
            }
        }

        public static INativeProgressHelper ProgressHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return progressHelper;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                progressHelper = value;
            }
        }

        public static IRDPControllerFactory RDPControllerFactory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return rdpControllerFactory;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                rdpControllerFactory = value;
            }
        }

        public static IIPC IPC
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ipc;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                ipc = value;
            }
        }
        /// <summary>
        /// This is private so callers cannot reach the registered prototype directly; OpenSQLLite
        /// is its only reader.
        /// </summary>
        private static INativeSQLLite SQLLite
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sQLLite;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sQLLite = value;
            }
        }

        /// <summary>
        /// Each call overwrites all eight references, including with null arguments, so a later
        /// call replaces every service from an earlier one instead of merging them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(INativeCoreIPCChanne channe, INativeSysInfoHelper sysInfoHelper, INativeWndowHelper wndowHelper, INativeProgressHelper progressHelper, IRDPControllerFactory rdpControllerFactory, IIPC ipc, INativeSQLLite sQLLite, ICoreHelper coreHelper)
        {
            CommonNativeIMP.IPCChanne = channe;
            CommonNativeIMP.SysInfoHelper = sysInfoHelper;
            CommonNativeIMP.WndowHelper = wndowHelper;
            CommonNativeIMP.ProgressHelper = progressHelper;
            CommonNativeIMP.RDPControllerFactory = rdpControllerFactory;
            CommonNativeIMP.IPC = ipc;
            CommonNativeIMP.SQLLite = sQLLite;
            CommonNativeIMP.CoreHelper = coreHelper;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static INativeSQLLite OpenSQLLite(string path, string pwd = null)
        {
            // Returns null instead of throwing when Init has not run or was given no SQLite
            // service, so callers must check the result.
            if (SQLLite == null)
                return null;

            // The registered instance serves as a prototype. Each call clones it and connects only
            // the clone, so every caller gets its own object bound to its own path and password,
            // and this method never connects the registered instance itself.
            INativeSQLLite sqlLite = (INativeSQLLite)SQLLite.Clone();
            sqlLite.ConnectDatabase(path, pwd);
            return sqlLite;
        }

        private static ICoreHelper CoreHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return coreHelper;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                coreHelper = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICoreInfo CreateCoreInfo(string path)
        {
            // Unlike OpenSQLLite, there is no null check here, so calling this before Init
            // supplies a core helper throws NullReferenceException. The path is passed through
            // unchanged.
            return CoreHelper.CreateCoreInfo(path);
        }
    }
}
