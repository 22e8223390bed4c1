/*
 * Formats window messages as debug text and sends a UTF-8 string to another window as a
 * WM_COPYDATA message. SendMessage packs a BSExchangeInfo header and the text into one unmanaged
 * block and passes its address as the message's lParam.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;

namespace SuperBrowser.IPC
{
    /// <summary>
    /// 进程间通迅(B/S) - 公共的通用工具方法
    /// 使用Windows Data Message 进程间传递数据
    /// </summary>
    public static class IPCHelpers
    {
        /// <summary>
        /// 解析Windows消息,并输出相关内容
        /// </summary>
        /// <param name="msg"></param>
        public static string MsgToString(Message msg)
        {
            var recStr = string.Format("Msg = [HWnd={0} DWmsg={1} WParam={2} LParam={3}]",
                msg.HWnd, msg.Msg, msg.WParam, msg.LParam);
            // The text goes to debug output and is also returned to the caller.
            Debug.WriteLine(recStr);
            return (recStr);
        }

        /// <summary>
        /// 向消息接收句柄【接收窗口句柄】发送UTF-8编码的消息
        /// </summary>
        /// <param name="hWnd">接收句柄</param>
        /// <param name="data">json格式数据</param>
        /// <param name="wParam">保留值</param>
        public static void SendMessage(IntPtr hWnd, string data, IntPtr wParam)
        {
            var jsonStrBytes = Encoding.UTF8.GetBytes(data);
            var size = Marshal.SizeOf(typeof(BSExchangeInfo));
            var cds = new BSExchangeInfo();
            // The size counts the header plus the text bytes; for "{}" it is the struct size plus
            // 2.
            cds.cbData = jsonStrBytes.Length + size;
            cds.lpData = Marshal.AllocHGlobal(cds.cbData);

            // The header is written at the start of the block, and the text is copied in right
            // after it, at offset size.
            Marshal.StructureToPtr(cds, cds.lpData, false);
            Marshal.Copy(jsonStrBytes, 0, new IntPtr(cds.lpData.ToInt64() + size), jsonStrBytes.Length);

            Win32API.SendMessage(hWnd, IPCConstant.WM_COPYDATA, wParam, cds.lpData);
            // The block is freed only once the send call has returned.
            Marshal.FreeHGlobal(cds.lpData);
        }

        /// <summary>
        /// 解析Windows消息,并输出相关内容
        /// </summary>
        /// <param name="msg"></param>
        public static string MsgToString(string msg)
        {
            return (null);
        }
    }
}
