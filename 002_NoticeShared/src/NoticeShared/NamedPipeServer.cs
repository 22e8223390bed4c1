/*
 * Listens on a named pipe and hands each '\0'-terminated, encrypted message to a callback as
 * decrypted text. StartPipeServer blocks, accepting clients one at a time and reading each to the
 * end before serving the next. AsyncStartPipeServer runs that loop on a dedicated thread. Created
 * streams are kept in serverPool so StopPipeServer can dispose them, and the callback gets an
 * empty string whenever a client leaves.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NoticeShared
{
	public class NamedPipeServer
	{
		readonly string mOauthString;
		readonly string TAG = "NamedPipeServer";
		readonly Encoding encoding = Encoding.UTF8;
		readonly int pipeBuffLength = 4096;
		/// <summary>
		/// Streams created and not yet disposed; StopPipeServer disposes whatever is listed here.
		/// </summary>
		readonly List<NamedPipeServerStream> serverPool = new List<NamedPipeServerStream>();
		string mPipName = "";
		readonly Action<string> mReceiveAct = null;
		bool isStop = true;

		public NamedPipeServer(string pipName, Action<string> receiveAct, string oauthString = null)
		{
			this.mPipName = pipName;
			this.mReceiveAct = receiveAct;
			this.mOauthString = oauthString;
		}

		/// <summary> 创建一个命名管道对象
		/// 同一管道名最多可同时存在254个服务实例
		/// </summary>
		/// <returns>返回管道服务对象</returns>
		protected NamedPipeServerStream CreateNamedPipeServerStream()
		{
			var sessionId = Process.GetCurrentProcess().SessionId.ToString();
			// The session id is added only once: "notice" in session 1 becomes "1_notice", and
			// later calls see the prefix and keep the name.
			if (!mPipName.StartsWith($"{sessionId}_"))
			{
				mPipName = $"{sessionId}_{mPipName}";
			}

			NamedPipeServerStream pipeServer = new NamedPipeServerStream(mPipName, PipeDirection.InOut, 254, PipeTransmissionMode.Byte, PipeOptions.Asynchronous | PipeOptions.WriteThrough, 4096, 65535);

			serverPool.Add(pipeServer);
			return pipeServer;
		}

		protected void DistroyObject(NamedPipeServerStream npss)
		{
			try
			{
				lock (serverPool)
				{
					if (serverPool.Contains(npss))
					{
						serverPool.Remove(npss);
					}
				}
				npss.Dispose();
			}
			catch
			{
			}
		}

		public void StartPipeServer()
		{
			isStop = false;
			NamedPipeServerStream next = null;
			while (!isStop)
			{
				try
				{
					var pipeServer = next ?? CreateNamedPipeServerStream();
					next = null;
					//创建命名管道服务成功，
					pipeServer.WaitForConnection();
					//等待客户端连接；先备好下一个实例，处理本连接期间到来的客户端由它接住，不会落空
					//停止后不再备新实例（与 StopPipeServer 同锁，停止时已备好的实例由它销毁）
					lock (serverPool) next = isStop ? null : CreateNamedPipeServerStream();
					// Handled on this thread, so the next WaitForConnection starts only after this
					// client disconnects.
					HandClientConnection(pipeServer);
					//等待客户端断开连接
				}
				catch (Exception e)
				{
					//创建或等待失败时稍等再试，避免空转占满CPU
					if (!isStop) Thread.Sleep(500);
				}
			}
			if (next != null) DistroyObject(next);
		}

		private void HandClientConnection(NamedPipeServerStream pipeServer)
		{
			try
			{
				var result = true;

				var buffer = new byte[pipeBuffLength];
				while (result)
				{
					pipeServer.ReadMode = PipeTransmissionMode.Byte;

					var stringBuilder = new StringBuilder();

					while (true)
					{
						// Read returns 0 once the client closes its end, which ends this
						// connection.
						var tempLength = pipeServer.Read(buffer, 0, buffer.Length);

						if (tempLength <= 0)
						{
							//客户端已断开，处理最后接受到的信息
							HandMsg(stringBuilder);
							result = false;
							break;
						}

						string rev = encoding.GetString(buffer, 0, tempLength);
						stringBuilder.Append(rev);
						// A message counts as complete only when a chunk ends in '\0'. If a chunk
						// ends mid-message, the complete messages before it stay buffered until a
						// later chunk ends in '\0'.
						if (rev.EndsWith("\0"))
						{
							//接受到完整的字符串
							HandMsg(stringBuilder);
							break;
						}

						// Over 60000 chars with no terminator, the buffered text is dropped
						// instead of growing further.
						if (stringBuilder.Length > 60000)
						{
							stringBuilder = new StringBuilder();
						}
					}

					if (!pipeServer.IsConnected)
					{
						result = false;
						break;
					}
				}
			}
			catch (Exception exception)
			{
			}
			finally
			{
				// The empty string tells the receiver the client has gone; the receivers in App
				// and NoticeModel skip empty input.
				mReceiveAct?.Invoke(string.Empty);
				DistroyObject(pipeServer);
			}
		}

		private void HandMsg(StringBuilder stringBuilder)
		{
			if (stringBuilder == null || stringBuilder.Length == 0) return;


			//字节模式下一次读取可能含多条以'\0'结尾的消息，逐条处理
			foreach (var item in stringBuilder.ToString().Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// A failed decryption comes back as an empty string and is still passed on.
				var text = EncryptionHelpers.DecryptMsg(item, mOauthString);
				Console.WriteLine(text);
				mReceiveAct?.Invoke(text);
			}
			stringBuilder.Clear();
		}

		public Task AsyncStartPipeServer()
		{
			//服务循环一直阻塞到停止：用独立线程，不占线程池（线程池忙时管道会迟迟无人监听）
			return Task.Factory.StartNew(() =>
			{
				StartPipeServer();
			}, TaskCreationOptions.LongRunning);
		}

		public void StopPipeServer()
		{
			lock (serverPool)
			{
				isStop = true;
				foreach (var item in serverPool.ToArray())
				{
					DistroyObject(item);
				}
			}
		}
	}
}
