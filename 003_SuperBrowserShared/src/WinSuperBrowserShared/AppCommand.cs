namespace WinSuperBrowserShared
{
	/// <summary>
	/// Commands the notice app and the main program exchange over their pipe.
	/// </summary>
	public static class AppCommand
	{
		public const string notice_appstart_command = "notice_appstart";
		public const string notice_QuitApp_command = "notice_QuitApp";
		public const string notice_keepalive_command = "notice_keepalive";
	}
}
