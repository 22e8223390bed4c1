namespace NoticeShared
{
	/// <summary>
	/// 操作在前台（打开界面）还是后台执行
	/// </summary>
	public enum ActionType
	{
		Foreground = 0,
		Background = 1,
	}
}
