namespace NoticeShared
{
	/// <summary>
	/// 通知来源：名称与内容
	/// </summary>
	public class SourceNoticeJsonData
	{
		public string Name { get; set; }
		/// <summary>
		/// Content is typed as object so any JSON shape can pass through unchanged.
		/// </summary>
		public object Content { get; set; }
	}
}
