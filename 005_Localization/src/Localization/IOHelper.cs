using System.IO;

namespace Localization
{
	public static class IOHelper
	{
		/// <summary>
		/// 创建文件夹(含上级), 已存在则不变
		/// </summary>
		public static void ForceCreateDirectory(string folder)
		{
			// Throws if a file already has that name.
			Directory.CreateDirectory(folder);
		}
	}
}
