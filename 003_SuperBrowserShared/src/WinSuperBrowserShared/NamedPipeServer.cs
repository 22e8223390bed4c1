/*
 * Serves a local named pipe that many clients can connect to, each sending UTF-8 messages ended
 * with '\0'. AsyncStartPipeServer opens the first listening instance; when a client connects,
 * AsyncPipConneCallBack records the pipe in AllPiple, opens the next listener and starts ui's
 * reader task for that client. ui passes each complete message to the receive handler with a reply
 * action that writes the answer, '\0'-ended, back to the same pipe. StopPipeServer sets isStop,
 * disconnects all clients and makes throwaway connections so waiting listeners complete and
 * return.
 */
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
	public class NamedPipeServer
	{
		private readonly string TAG;
		private readonly Encoding encoding;
		/// <summary>
		/// Used both as the pipe's in/out buffer size and as the chunk size of each read in ui.
		/// </summary>
		private readonly int pipeBuffLength;
		private string _pipename;
		private readonly string mOauthString;
		/// <summary>
		/// Only one of the two handlers is set, depending on the constructor; ui calls whichever is
		/// non-null.
		/// </summary>
		private readonly Action<string, Action<string>> mReceiveAct;
		private readonly Action<string, Action<string>> mReceiveCallback;
		/// <summary>
		/// Connected pipes, each keyed to a random id; a pipe leaves when its reader ends.
		/// </summary>
		private ConcurrentDictionary<NamedPipeServerStream, string> AllPiple = new ConcurrentDictionary<NamedPipeServerStream, string>();
		private bool isStop;
		private readonly Func<int, string, string> mEncrypt;
		public bool isStarted = false;

		/// <summary>
		/// Names holding the notice app's file name are replaced by SBSUtil.GetLocalHash of the
		/// whole name before use; null is stored as is.
		/// </summary>
		private string mPipName
		{
			get
			{
				return _pipename;
			}
			set
			{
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
		/// <summary>
		/// limit only reaches this first instance; listeners opened per connection use NewPipe's
		/// default.
		/// </summary>
		public void AsyncStartPipeServer(int limit = int.MaxValue)
		{
			NamedPipeServerStream pipe = NewPipe(limit);

			IAsyncResult iar = pipe.BeginWaitForConnection(AsyncPipConneCallBack, pipe);
			isStarted = true;
			Console.WriteLine("start server with piplen " + AllPiple.Count + " pipname is "
				+ mPipName);
		}

		/// <summary>
		/// Byte mode (messages end with '\0'): Mono has no message-mode pipes. On Windows only the
		/// current user may read or write the pipe; Mono can't take the ACL, so it is left off there.
		/// </summary>
		private NamedPipeServerStream NewPipe(int limit = int.MaxValue)
		{
			// int.MaxValue maps to MaxAllowedServerInstances, letting the system allow as many
			// instances as it can; any other value, e.g. 4, is passed as is.
			int count = limit == int.MaxValue ? NamedPipeServerStream.MaxAllowedServerInstances : limit;
			if (Type.GetType("Mono.Runtime") != null)
				return new NamedPipeServerStream(mPipName, PipeDirection.InOut, count, PipeTransmissionMode.Byte,
					PipeOptions.Asynchronous | PipeOptions.WriteThrough, pipeBuffLength, pipeBuffLength);
			PipeSecurity security = new PipeSecurity();
			SecurityIdentifier idCurrentUser = WindowsIdentity.GetCurrent().User;
			PipeAccessRule rule = new PipeAccessRule(idCurrentUser, PipeAccessRights.ReadWrite,
				AccessControlType.Allow);
			security.SetAccessRule(rule);
			return new NamedPipeServerStream(mPipName, PipeDirection.InOut, count,
				PipeTransmissionMode.Byte, PipeOptions.Asynchronous | PipeOptions.WriteThrough, pipeBuffLength,
				pipeBuffLength, security);
		}

		/// <summary>
		/// 停止命名管道服务
		/// </summary>
		public void StopPipeServer()
		{
			// isStop is set first so connection callbacks fired by the disconnects and connects
			// below return at once.
			isStop = true;
			isStarted = false;
			try
			{
				foreach (var pipe in AllPiple.Keys)
				{
					if (pipe.IsConnected)
						pipe.Disconnect();
				}
				AllPiple.Clear();

				for (int i = 0; i < 5; ++i)   //这是一个迂回策略 先挂自己 再挂cef
				{
					// Each connect completes one waiting listener; when none is waiting
					// Connect(500) throws and the empty catch ends the loop.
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
		/// Reads '\0'-ended messages in 512-byte chunks, hands each to the receive handler, and stops
		/// once the client disconnects.
		/// </summary>
		private void ui(NamedPipeServerStream pipe)
		{
			string contentID = Guid.NewGuid().ToString();
			Task.Factory.StartNew(() =>
			{
				// Kept across reads, since a message can span two chunks.
				var msgBytes = new List<byte>();
				byte[] tempBytes = new byte[pipeBuffLength];
				while (pipe != null)
				{
					// The read operation will not return until the client has written its message
					//阻止状态，若客户端没有写入，则停在这里
					int contentLen = pipe.Read(tempBytes, 0, tempBytes.Length);
					// A zero-byte read means the client closed the pipe, which ends this reader.
					if (contentLen == 0) break;
					// One read may hold several messages or part of one; each ends at a '\0' byte.
					for (int i = 0; i < contentLen; i++)
					{
						// Example: a chunk 'a','b',0,'c' delivers "ab" and keeps 'c' for the next
						// message.
						if (tempBytes[i] != 0)
						{
							msgBytes.Add(tempBytes[i]);
							continue;
						}
						var data = this.encoding.GetString(msgBytes.ToArray());
						msgBytes.Clear();
						if (this.mReceiveAct != null)
							this.mReceiveAct(data, msg =>
							{
								// The lock is the server object, so replies from every client's
								// handlers are written one at a time.
								lock (this)
								{
									var bytes = encoding.GetBytes(msg + "\0");
									pipe.Write(bytes, 0, bytes.Length);
									pipe.Flush();
								}
							});	//回复客户端
						if (this.mReceiveCallback != null)
							this.mReceiveCallback(data, msg =>
							{
								lock (this)
								{
									var bytes = encoding.GetBytes(msg + "\0");
									pipe.Write(bytes, 0, bytes.Length);
									pipe.Flush();
								}
							});	//回复客户端
					}
				}
				// The pipe is removed and disposed only after the loop, once the client has
				// closed.
				AllPiple.TryRemove(pipe, out _);
				pipe.Dispose();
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
			// isStop is checked again because StopPipeServer's throwaway clients complete waits
			// while it stops.
			pipe.EndWaitForConnection(iar);
			if (isStop)
			{
				return;
			}

			if (!this.AllPiple.TryAdd(pipe, contentID))
				return;

			// Every client gets a new listener, so the next one can connect.
			NamedPipeServerStream next = NewPipe();
			next.BeginWaitForConnection(AsyncPipConneCallBack, next);
			Console.WriteLine("pipє " + AllPiple.Count + " ---------------------- ");
			// Starts the reader task and returns, so this callback does not block on the client.
			ui(pipe);
		}
	}
}
