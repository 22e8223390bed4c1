namespace Localization
{
	/// <summary>
	/// 文件列表拷贝的过滤方式, Val 为按包含关系比较的文件名片段
	/// </summary>
	public class CopyOption
	{
		public readonly string Val;

		private CopyOption(string val)
		{
			this.Val = val;
		}

		/// <summary>
		/// 不拷贝名称含 Val 的文件(忽略文件)
		/// </summary>
		public static readonly CopyOption NotInclude = new CopyOption("ignore");

		/// <summary>
		/// 只拷贝名称含 Val 的文件: 语言选择文件 info.setting
		/// </summary>
		public static readonly CopyOption OnlyInclude = new CopyOption("info.setting");

		/// <summary>
		/// 全部拷贝
		/// </summary>
		public static readonly CopyOption Standby = new CopyOption(null);
	}
}
