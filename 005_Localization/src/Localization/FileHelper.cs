/*
 * Joins a folder and a relative file name into one path through Path.Combine.
 */
using System.IO;

namespace Localization
{
	public static class FileHelper
	{
		/// <summary>
		/// 拼接文件夹与相对文件名, 同 Path.Combine
		/// </summary>
		public static string Combine(string folder, string relativeFilePath)
		{
			// A rooted relativeFilePath wins outright: Combine("a", "/b") returns "/b".
			return Path.Combine(folder, relativeFilePath);
		}
	}
}
