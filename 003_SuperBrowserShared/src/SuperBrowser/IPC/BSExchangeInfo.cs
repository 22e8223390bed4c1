using System;
using System.Runtime.InteropServices;

namespace SuperBrowser.IPC
{
    /// <summary>
    /// 进程间通迅(B/S) - WM_COPYDATA 数据头：总长度 + 数据地址
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BSExchangeInfo
    {
        public int cbData;
        public IntPtr lpData;
    }
}
