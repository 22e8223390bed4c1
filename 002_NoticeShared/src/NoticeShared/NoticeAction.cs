using System.Collections.Generic;

namespace NoticeShared
{
	/// <summary>
	/// 通知上的一个操作按钮
	/// </summary>
	public class NoticeAction
	{
		/// <summary>
		/// The lower-case names stand as the JSON keys. Values in data stay as untyped objects.
		/// </summary>
		public string actionButtonName { get; set; }
		public ActionType actionType { get; set; }
		public Dictionary<string, object> data { get; set; }
	}
}
