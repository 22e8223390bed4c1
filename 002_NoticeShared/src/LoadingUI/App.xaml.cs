/*
 * Runs a loading window that is driven over named pipes. Arguments of the form key=value may start
 * a pipe server that receives JSON display data, and a pipe client that forwards that data on.
 * Non-close messages wait in showList until a background loop, every 500 ms, shows the newest one
 * and forwards them all. A close message (type 0) first flushes that queue, then goes to the
 * window, and the window reference is dropped after it. The process exits when the client pipe
 * cannot connect or disconnects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NoticeShared;
using System.IO.Pipes;
using Newtonsoft.Json;

namespace LoadingUI
{
	/// <summary>
	/// App.xaml 的交互逻辑
	/// </summary>
	public partial class App : Application
	{
		List<string> showList = new List<string>();
		private static NamedPipeServer sNamedPipeServer;
		private static NamedPipeClientStream mPipeClient;
		private static Queue<string> msgQueue = new Queue<string>();
		object lockobj = new object();

		private static GarlaTraLoading loading;


		protected override void OnStartup(StartupEventArgs e)
		{
			RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
			loading = new GarlaTraLoading();
			Task.Factory.StartNew(() => {
				while (true)
				{
					lock (lockobj)
					{
						ShowQueued();
					}
					Thread.Sleep(500);
				}
			});

			RunArgs(e.Args, "--pipe_server_name", (serverName) =>
			{
				if (string.IsNullOrEmpty(serverName)) return;
				sNamedPipeServer = new NamedPipeServer(serverName, (datastr) =>
				{
					if (string.IsNullOrEmpty(datastr)) return;
					var dataj = JsonConvert.DeserializeObject<GarlaTraLoading.DataInfo>(datastr);
					lock (lockobj)
					{
						if(dataj.type == 0)
						{
							//先显示排在关闭之前的消息，关闭不越过它们；重复的关闭不再处理
							ShowQueued();
							loading?.SetData(dataj);
							loading = null;
						}
						else
						{
							showList.Add(datastr);
						}
					}

				});
				sNamedPipeServer.AsyncStartPipeServer();
			});

			RunArgs(e.Args, "--pipe_client_name", (clientName) =>
			{
				//进行连接
				try
				{
					mPipeClient = new NamedPipeClientStream(clientName);
					mPipeClient.Connect(10000);
					// Sends its own pipe name each second while connected; any failure lands here
					// and the process exits.
					while (mPipeClient.IsConnected)
					{
						SendToServer(clientName);
						Thread.Sleep(1000);
					}
				}
				catch
				{
				}
				Environment.Exit(0);
			});
		}

		/// <summary>
		/// Only the last entry is shown: with three queued updates the window gets the third, while
		/// all three are forwarded in order.
		/// </summary>
		private void ShowQueued()
		{
			if (showList.Count > 0)
			{
				loading?.SetData(JsonConvert.DeserializeObject<GarlaTraLoading.DataInfo>(showList.Last()));
				foreach (var item in showList)
				{
					SendToServer(item.ToString());
				}

				showList.Clear();
			}
		}

		private static void SendToServer(string msg)
		{
			lock (msgQueue)
			{
				msgQueue.Enqueue(msg);
				if (mPipeClient != null && mPipeClient.IsConnected)
				{
					while (msgQueue.Count > 0)
					{
						var sendMsg = msgQueue.Dequeue();
						sendMsg = EncryptionHelpers.EncryptMsg(sendMsg);
						// Base64 ciphertext holds no '\0', so the appended '\0' marks the end of
						// each message for the reader.
						var buffer = Encoding.UTF8.GetBytes(sendMsg + '\0');
						mPipeClient.Write(buffer, 0, buffer.Length);
					}
				}
			}

		}

		private static void RunArgs(string[] args, string key, Action<string> action)
		{
			if (args != null && args.Length > 0)
			{
				foreach (var item in args)
				{
					var arry = item.Split('=');
					if (arry.Length == 2 && arry[0] == key)
					{
						// An empty value ends the whole scan, so later arguments are ignored.
						if (string.IsNullOrEmpty(arry[1])) return;

						Task.Factory.StartNew(() =>
						{
							action.Invoke(arry[1]);
						});
					}
				}
			}
		}
	}
}
