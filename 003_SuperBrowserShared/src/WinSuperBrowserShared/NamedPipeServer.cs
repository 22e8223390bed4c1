using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Pipes;
using System.Collections.Concurrent;
using SuperBrowserShared.Native;
using System.Security.Principal;
using System.Linq;
using System.Threading.Tasks;
using System.Security.AccessControl;

namespace WinSuperBrowserShared
{
	/// <summary>
	/// Named pipe server that keeps one listening instance open and starts a reader task per
	/// connected client.
	/// </summary>
	public class NamedPipeServer
	{
		private readonly string TAG;
		private readonly Encoding encoding;
		private readonly int pipeBuffLength;
		private string _pipename;
		private readonly string mOauthString;
		private readonly Action<string, Action<string>> mReceiveAct;
		private readonly Action<string, Action<string>> mReceiveCallback;
		private ConcurrentDictionary<NamedPipeServerStream, string> AllPiple = new ConcurrentDictionary<NamedPipeServerStream, string>();
		private bool isStop;
		private readonly Func<int, string, string> mEncrypt;
		public bool isStarted = false;

		private string mPipName
		{
			get
			{
				return _pipename;
			}
			set
			{
				// A name containing the notice app file name is replaced by its local hash, so
				// client and server must derive the same name.
				if (value != null)
				{
					if (value.Contains(WinSuperBrowserShared.NoticeClientModel.noticeAppFileName))
					{
						value = SBSUtil.GetLocalHash(value.ToString());
					}
				}
				_pipename = value;
			}
		}

		public NamedPipeServer(string pipName, Action<string, Action<string>> receiveAct,
			string oauthString = null, Func<int, string, string> encrypt = null)
		{
			mReceiveAct = receiveAct;
			mPipName = pipName;
			mOauthString = oauthString;
			isStop = false;
			TAG = this.GetType().Name + ">>>>>>>";
			encoding = Encoding.UTF8;
			pipeBuffLength = 512;
			mEncrypt = encrypt;
		}
		public NamedPipeServer(string pipName, Action<string, Action<string>> receiveCallback, string oauthString)
		{
			mReceiveCallback = receiveCallback;

			mPipName = pipName;
			mOauthString = oauthString;
			isStop = false;
			TAG = this.GetType().Name.ToString() + ">>>>>>>";
			encoding = Encoding.UTF8;
			pipeBuffLength = 512;
		}
		public void AsyncStartPipeServer(int limit = int.MaxValue)
		{
			// Only the current Windows user may read or write the pipe.
			PipeSecurity security = new PipeSecurity();
			SecurityIdentifier idCurrentUser = WindowsIdentity.GetCurrent().User;
			PipeAccessRule rule = new PipeAccessRule(idCurrentUser, PipeAccessRights.ReadWrite,
				AccessControlType.Allow);
			security.SetAccessRule(rule);

			NamedPipeServerStream pipe;

			pipe = new NamedPipeServerStream(mPipName, PipeDirection.InOut,
				limit == int.MaxValue ? NamedPipeServerStream.MaxAllowedServerInstances : limit,
				PipeTransmissionMode.Message, PipeOptions.Asynchronous | PipeOptions.WriteThrough, pipeBuffLength,
				pipeBuffLength, security);

			IAsyncResult iar = pipe.BeginWaitForConnection(AsyncPipConneCallBack, pipe);
			isStarted = true;
			// A read loop starts on this instance right away, before any client has connected.
			ui(pipe);
			Console.WriteLine("start server with piplen " + AllPiple.Count + " pipname is "
				+ mPipName);
		}

		/// <summary>
		/// 停止命名管道服务
		/// </summary>
		public void StopPipeServer()
		{
			// Set first so pending connection callbacks return instead of re-listening.
			isStop = true;
			isStarted = false;
			try
			{
				foreach (var pipe in AllPiple.Keys)
				{
					if(pipe.IsConnected)
						pipe.EndWaitForConnection(null);
					if (pipe.IsConnected)
						pipe.Disconnect();
				}
				AllPiple.Clear();

				// Dummy connects wake any instance still blocked waiting for a client; a failed
				// connect ends the loop through the catch.
				for (int i = 0; i < 5; ++i)   //这是一个迂回策略 先挂自己 再挂cef
				{
					using (var pipeClient = new NamedPipeClientStream(".", mPipName, PipeDirection.Out))
					{
						pipeClient.Connect(500);
					}
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Reads whole messages in 512-byte chunks until the message completes, hands each to the
		/// receive handler, and stops once the client disconnects with nothing read.
		/// </summary>
		private void ui(NamedPipeServerStream pipe)
		{
			string contentID = Guid.NewGuid().ToString();
			Task.Factory.StartNew(() =>
			{
				while (pipe != null)
				{
					// The read operation will not return until the client has written its message
					//阻止状态，若客户端没有写入，则停在这里
					int contentLen = 0;
					var msgBuilder = new StringBuilder();
					byte[] tempBytes = new byte[pipeBuffLength];
					do
					{
						contentLen = pipe.Read(tempBytes, 0, tempBytes.Length);
						// A multibyte UTF-8 character split across two chunks decodes wrongly
						// here.
						msgBuilder.Append(this.encoding.GetString(tempBytes, 0, contentLen));
					}
					while (pipe.IsConnected && !pipe.IsMessageComplete && contentLen > 0);
					// An empty read on a dropped pipe ends the loop for this client.
					if (contentLen == 0 && !pipe.IsConnected) break;
					var data = msgBuilder.ToString();

					msgBuilder.Clear();
					tempBytes = null;
					if (this.mReceiveAct != null)
						this.mReceiveAct(data, msg =>
						{
							// The lock keeps replies from several handlers on one instance from
							// interleaving bytes.
							lock (this)
							{
								var bytes = encoding.GetBytes(msg);
								pipe.WriteAsync(bytes, 0, bytes.Length);
								pipe.Flush();
							}
						});	//回复客户端
					if (this.mReceiveCallback != null)
						this.mReceiveCallback(data, msg =>
						{
							lock (this)
							{
								var bytes = encoding.GetBytes(msg);
								pipe.Write(bytes, 0, bytes.Length);
								pipe.Flush();
							}
						});	//回复客户端
				}
				return;
			});
		}

		//客户端连接时
		private void AsyncPipConneCallBack(IAsyncResult iar)
		{
			if (isStop)
			{
				return;
			}
			NamedPipeServerStream pipe = (NamedPipeServerStream)iar.AsyncState;

			string contentID = Guid.NewGuid().ToString();
			// This process action is never called; received data is handled by ui instead.
			Action<string> process = data =>
			{
				if (string.IsNullOrEmpty(data))
				{

				}
				else if (
					data.StartsWith(AppCommand.notice_appstart_command) ||
					data.StartsWith(AppCommand.notice_QuitApp_command) ||
					data.StartsWith(AppCommand.notice_keepalive_command) ||
					true)
				{
					Task.Factory.StartNew(() =>
					{
						if (this.mReceiveAct != null)
							this.mReceiveAct(data, msg =>
							{
								lock (this)
								{
									if (pipe == null) return;
									var bytes = encoding.GetBytes(msg);
									pipe.WriteAsync(bytes, 0, bytes.Length);
									pipe.Flush();
								}
							});	//回复客户端
						if (this.mReceiveCallback != null)
							this.mReceiveCallback(data, msg =>
							{
								lock (this)
								{
									if (pipe == null) return;
									var bytes = encoding.GetBytes(msg);
									pipe.Write(bytes, 0, bytes.Length);
									pipe.Flush();
								}
							});	//回复客户端
					});
				}
			};
			// Completes the accept; throws if the pipe was closed by StopPipeServer.
			pipe.EndWaitForConnection(iar);
			if (isStop)
			{
				return;
			}

			NamedPipeServerStream pipeClone;

			// The first instance gets no new listener, so a second client can only connect while
			// another instance is still free.
			if (AllPiple.Count == 0)
			{
				if (this.AllPiple.TryAdd(pipe, contentID))
				{
					pipeClone = pipe;
				}
				else
					return;
			}
			else
			{
				if (this.AllPiple.TryAdd(pipe, contentID))
				{
					pipeClone = pipe;
				}
				else
					return;

				Action startServer = () =>
				{
					PipeSecurity security = new PipeSecurity();
					SecurityIdentifier idCurrentUser = WindowsIdentity.GetCurrent().User;
					PipeAccessRule rule = new PipeAccessRule(idCurrentUser, PipeAccessRights.ReadWrite,
						AccessControlType.Allow);
					security.SetAccessRule(rule);
					// The captured pipe variable is replaced here, so replies in process would go
					// to the new instance.
					pipe = new NamedPipeServerStream(mPipName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
						PipeTransmissionMode.Message, PipeOptions.Asynchronous |
						PipeOptions.WriteThrough, pipeBuffLength, pipeBuffLength, security);

					IAsyncResult iarx = pipe.BeginWaitForConnection(AsyncPipConneCallBack, pipe);
				};
				Console.WriteLine("pipє " + AllPiple.Count + " ---------------------- ");
				startServer();
			}
			ui(pipeClone);
		}
	}
}
