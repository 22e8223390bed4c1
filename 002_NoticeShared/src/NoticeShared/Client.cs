using Newtonsoft.Json;
using NoticeShared.NamedPipe;

namespace NoticeShared
{
	/// <summary>
	/// 弹窗发给主程序的回复（MessageDataModel JSON，经 NoticeModel.Send 发到客户端管道）
	/// </summary>
	public static class Client
	{
		/// <summary>
		/// These strings are sent as MessageDataModel.Action, so renaming one changes the value the
		/// receiver sees.
		/// </summary>
		public const string CloseAction = "close";
		public const string NextAction = "next";

		public static void UI_Send_Close()
		{
			NoticeModel.Send(JsonConvert.SerializeObject(new MessageDataModel { Action = CloseAction }));
		}

		public static void UI_Send_Next()
		{
			NoticeModel.Send(JsonConvert.SerializeObject(new MessageDataModel { Action = NextAction }));
		}
	}
}
