namespace NoticeShared
{
	/// <summary>
	/// 多条通知窗口的按钮：回调、文字、颜色
	/// </summary>
	public class NoticeButton
	{
		/// <summary>
		/// The mixed casing, Btnname included, is kept because the property names are the
		/// serialised keys.
		/// </summary>
		public string callBack { get; set; }
		public string Btnname { get; set; }
		public string color { get; set; }
	}
}
