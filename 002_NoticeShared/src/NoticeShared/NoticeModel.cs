/*
 * Static hub that receives notices on a named pipe and passes them to registered observers, and
 * sends replies through a separate client pipe. Start fills in fallback pipe names, starts
 * watching the main process and then starts the server. Each received JSON string becomes a
 * NoticeInfo that goes to every observer in the order they were added. When the watched process
 * exits, the server stops and the WPF application shuts down.
 */
using NoticeShared;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace NoticeShared
{
	public class NoticeModel
	{
		public static int MainExeProcessId { get; set; } = -1;
		public static string PipeSeverName { get; set; }
		public static string PipeClientName { get; set; }
		private static NamedPipeServer sNamedPipeServer = null;
		private readonly static List<INoticeObserver> sNoticeObserverList = new List<INoticeObserver>();

		public static void AddObserver(INoticeObserver observer)
		{
			lock (sNoticeObserverList)
			{
				// Duplicates are ignored, so each observer receives a notice once.
				if (!sNoticeObserverList.Contains(observer))
				{
					sNoticeObserverList.Add(observer);
				}
			}
		}

		public static void RemoveObserver(INoticeObserver observer)
		{
			lock (sNoticeObserverList)
			{
				if (sNoticeObserverList.Contains(observer))
				{
					sNoticeObserverList.Remove(observer);
				}
			}
		}

		public static void Start()
		{
			if (string.IsNullOrEmpty(PipeClientName)) PipeClientName = "testClient";
			if (string.IsNullOrEmpty(PipeSeverName)) PipeSeverName = "testServer";
			sNamedPipeServer = new NamedPipeServer(PipeSeverName, data =>
			{
				if (string.IsNullOrEmpty(data)) return;
				var noticeInfo = JsonConvert.DeserializeObject<NoticeInfo>(data);
				foreach (var item in sNoticeObserverList)
				{
					item.NewNotice(noticeInfo);
				}
			});
			Monitor();
			sNamedPipeServer.AsyncStartPipeServer();

		}

		/// <summary>
		/// 跟随主程序：主程序（MainExeProcessId）退出后停止管道服务并关闭本程序
		/// </summary>
		static void Monitor()
		{
			// Ids of zero or below (the default is -1) skip the watch entirely.
			if (MainExeProcessId <= 0) return;
			Task.Factory.StartNew(() =>
			{
				try
				{
					// GetProcessById throws ArgumentException when no process has that id, which
					// leads straight to shutdown.
					using (var mainExe = Process.GetProcessById(MainExeProcessId))
					{
						mainExe.WaitForExit();
					}
				}
				catch (ArgumentException)
				{
					//主程序已不存在
				}
				sNamedPipeServer?.StopPipeServer();
				ShutdownApplication();
			}, TaskCreationOptions.LongRunning);
		}

		static void ShutdownApplication()
		{
			// Shutdown is marshalled to the UI thread through the Dispatcher; when there is no
			// Application, nothing happens.
			Application.Current?.Dispatcher.Invoke(() => Application.Current.Shutdown());
		}

		public static void Send(string data)
		{
			// Each send opens its own client on a pool thread and swallows errors, so callers
			// learn nothing about success, and concurrent sends may arrive in any order.
			Task.Factory.StartNew(() =>
			{
				try
				{
					using (var pipclient = new NamedPipeClient(PipeClientName))
					{
						var ret = pipclient.SendMessage(data);
					}
				}
				catch (Exception e)
				{
				}
			});

		}
	}
}
