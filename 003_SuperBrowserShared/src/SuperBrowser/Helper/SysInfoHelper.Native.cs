using System;
using System.Runtime.InteropServices;

namespace SuperBrowser.Helper
{
	public partial class SysInfoHelper
	{
		/// <summary>
		/// 由 LoadDllFunctionPersistence 取得的原生函数：返回一段文本（MarshalNativeToManaged 读取）
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr get_messageFun(int type);

		/// <summary>
		/// 释放 get_messageFun 返回的文本
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void releaseFun(IntPtr data);
	}
}
