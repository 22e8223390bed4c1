namespace NoticeShared
{
	/// <summary>
	/// 卡片按钮：显示文字与回调值
	/// </summary>
	public class NoticeCallback
	{
		public string Label { get; set; }
		/// <summary>
		/// Value is the callback value for the button; Label is only the text shown.
		/// </summary>
		public string Value { get; set; }
	}
}
