using System;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using SuperBrowserShared.Native;
using NoticeInfo = SuperBrowserShared.Notice.NoticeInfo;

namespace WinSuperBrowserShared
{
	/// <summary>
	/// Notice helper that exchanges notices as JSON: it listens on the server pipe and sends on the
	/// client pipe.
	/// </summary>
	public class NoticeClientModel : INoticeHelper
	{
		public static readonly string noticeAppFileName;
		private static readonly string noticeClientName;
		private static readonly string noticeServerName;
		private Action<string, Action<string>> callBack;
		private NamedPipeServer namedPipeServer;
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
			namedPipeServer = new NamedPipeServer(noticeServerName, (data, send) =>
			{
				// Each message must be one complete JSON notice; a malformed one throws inside the
				// reader task.
				var info = JsonConvert.DeserializeObject<NoticeInfo>(data);
				if (instance != null && instance.callBack != null)
					instance.callBack(info.content, content =>
					{
						// The reply carries the original notice details plus the callback's
						// content.
						var n = NoticeInfo.MakeComplete(info, content);
						send(JsonConvert.SerializeObject(n));
					});
			});
			namedPipeServer.AsyncStartPipeServer();
		}

		public void Stop()
		{
			namedPipeServer.StopPipeServer();
		}

		public bool StartApp(string appName, string clientPipeName, int type)
		{
			return true;
		}

		public void StopApp(string appName)
		{

		}

		public void Send(NoticeInfo info, int trytime = 5)
		{
			// A fresh connection is made and disposed for each notice, with retries set by
			// trytime.
			using (NamedPipeClient pipeClient = new NamedPipeClient(noticeClientName, null, true, trytime))
			{
				pipeClient.SendMessageToSelf(JsonConvert.SerializeObject(info));
			}
		}
	}
}
