using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using SuperBrowserShared.Native;
using NoticeInfo = NoticeShared.NoticeInfo;

namespace WinSuperBrowserShared
{
	/// <summary>
	/// Notice helper that exchanges notices with the notice popup (NoticeUI) through NoticeShared's
	/// pipes (AES JSON, '\0'-ended): it listens on the server pipe for the popup's replies
	/// (MessageDataModel) and sends NoticeInfo on the client pipe, where the popup listens.
	/// </summary>
	public class NoticeClientModel : INoticeHelper
	{
		public static readonly string noticeAppFileName = "NoticeUI.exe";
		private static readonly string noticeClientName = "notice_ui";
		private static readonly string noticeServerName = "notice_main";
		private Action<string, Action<string>> callBack;
		private NoticeShared.NamedPipeServer namedPipeServer;
		private Process noticeApp;
		private static NoticeClientModel instance;

		/// <summary>
		/// Each call builds and starts a new helper, but only the first one becomes the shared
		/// instance whose callback answers.
		/// </summary>
		public static INoticeHelper GetInstance(Action<string, Action<string>> callback = null)
		{
			var n = new NoticeClientModel(callback);
			n.Start();
			return n;
		}

		private NoticeClientModel(Action<string, Action<string>> callback)
		{
			if (callback != null)
				callBack = callback;
		}

		public void Start()
		{
			if (instance == null)
				instance = this;
			namedPipeServer = new NoticeShared.NamedPipeServer(noticeServerName, data =>
			{
				// Each message is one reply of the popup (close, next or a button's callback); an
				// empty one marks a closed connection.
				if (string.IsNullOrEmpty(data)) return;
				var info = JsonConvert.DeserializeObject<MessageDataModel>(data);
				if (instance != null && instance.callBack != null)
					instance.callBack(info.Callback ?? info.Action, content =>
					{
						// The answer carries the original notice details plus the callback's
						// content, sent to the popup as a notice.
						Send(new NoticeInfo { Action = info.Action, MessageId = info.MessageId, Title = info.Title, NoticeType = info.MessageType, Content = content });
					});
			});
			namedPipeServer.AsyncStartPipeServer();
		}

		public void Stop()
		{
			namedPipeServer.StopPipeServer();
			// A stopped helper no longer answers; the next one started becomes the shared instance.
			if (instance == this)
				instance = null;
		}

		/// <summary>
		/// Starts the popup: it listens on noticeClientName, replies to clientPipeName (this model's
		/// server pipe when none is given) and exits with this process.
		/// </summary>
		public bool StartApp(string appName, string clientPipeName, int type)
		{
			try
			{
				noticeApp = Process.Start(appName ?? noticeAppFileName,
					$"--pipe_server_name={noticeClientName} --pipe_client_name={clientPipeName ?? noticeServerName} --main_process_id={Process.GetCurrentProcess().Id}");
				return noticeApp != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void StopApp(string appName)
		{
			if (noticeApp != null && !noticeApp.HasExited)
				noticeApp.Kill();
			noticeApp = null;
		}

		public void Send(NoticeInfo info, int trytime = 5)
		{
			// A fresh connection is made and disposed for each notice, tried up to trytime times.
			for (var i = 0; i < Math.Max(1, trytime); i++)
			{
				using (var pipeClient = new NoticeShared.NamedPipeClient(noticeClientName))
				{
					if (pipeClient.SendMessage(JsonConvert.SerializeObject(info))) return;
				}
			}
		}
	}
}
