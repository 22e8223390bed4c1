namespace NoticeShared
{
	/// <summary>
	/// 通知是否需要确认
	/// </summary>
	public enum MessageConfirm
	{
		No = 0,
		Yes = 1,
	}
}
