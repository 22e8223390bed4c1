namespace NoticeShared
{
	/// <summary>
	/// 收到的邮件
	/// </summary>
	public class EmailReceiveJsonData
	{
		/// <summary>
		/// Property names become the JSON field names, so renaming one changes the field it maps
		/// to.
		/// </summary>
		public string Subject { get; set; }
		public string PreviewBody { get; set; }
		public string Body { get; set; }
	}
}
