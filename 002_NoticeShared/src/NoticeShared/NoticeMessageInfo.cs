namespace NoticeShared
{
	/// <summary>
	/// 带来源数据的通知（如 NTD 交割邮件）
	/// </summary>
	public class NoticeMessageInfo : NoticeInfo
	{
		public string InfoType { get; set; }
		public NoticeIcon Icon { get; set; }
		/// <summary>
		/// 时效
		/// </summary>
		public int Timeliness { get; set; }
		public MessageConfirm State { get; set; }
		/// <summary>
		/// 回调内容（文本）
		/// </summary>
		public new string Callback { get; set; }
		public string Url { get; set; }
		/// <summary>
		/// 来源数据（SourceNoticeJsonData 的 JSON）
		/// </summary>
		public string SourceValue { get; set; }
	}
}
