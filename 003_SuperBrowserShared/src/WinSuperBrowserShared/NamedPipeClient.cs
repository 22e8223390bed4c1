/*
 * Connects to a local named pipe and writes UTF-8 text messages, each ended with a '\0' byte, and
 * can read back a '\0'-ended reply. TryContent opens and connects the stream with bounded retries
 * and sends the auth string after each connect. SendMessage and SendMessageToSelf call it whenever
 * the stream is missing or down, then write through SendToClient. SendMessage and Dispose share
 * lock(this), and after Dispose both send methods return false.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace WinSuperBrowserShared
{
	public class NamedPipeClient : IDisposable
	{
		private readonly string TAG;
		private readonly Encoding encoding;
		private NamedPipeClientStream mPipeClient;
		private List<string> pipNames = new List<string>();
		/// <summary>
		/// When non-empty, sent as a message right after every successful connect.
		/// </summary>
		private readonly string mOauthString;
		private bool disposed = false;
		private ConcurrentQueue<string> concurrentQueue;
		/// <summary>
		/// When true the constructor connects at once and ReadPipeClient waits for a whole
		/// '\0'-ended reply.
		/// </summary>
		private bool mWaitContented;
		private int mMaxTrytime;

		public NamedPipeClient(string pipName, string oauthString = null, bool waitContented = true,
			int maxTrytime = 5)
		{
			this.pipNames.Add(pipName);
			this.mOauthString = oauthString;
			this.TAG = this.GetType().Name + " >>>>>>>>";
			this.encoding = Encoding.UTF8;
			concurrentQueue = new ConcurrentQueue<string>();
			mWaitContented = waitContented;
			mMaxTrytime = maxTrytime;
			if (waitContented) TryContent(maxTrytime);
		}

		private void TryContentAsync()
		{
			Task.Run(() =>
			{
				TryContent(3);
			});
		}

		/// <summary>
		/// Retries until connected or until errCount exceeds maxTrytime, so maxTrytime 5 allows up
		/// to 6 attempts; on giving up it returns silently.
		/// </summary>
		private void TryContent(int maxTrytime)
		{
			int errCount = 0;
			while (true)
			{
				try
				{
					// A dropped or unreadable stream is disposed and replaced by a new one on this
					// machine ('.'), named by the last entry of pipNames.
					if (mPipeClient == null || !mPipeClient.IsConnected || !mPipeClient.CanRead)
					{
						if (mPipeClient != null) mPipeClient.Dispose();
						mPipeClient = new NamedPipeClientStream(".", this.pipNames.LastOrDefault(),
							PipeDirection.InOut, PipeOptions.Asynchronous);
					}

					// Each attempt blocks for at most 120 000 ms; a timeout throws and counts as
					// one failure.
					if (!mPipeClient.IsConnected)
						mPipeClient.Connect(1000 * 120);
					// Byte mode, as the server's pipe: each message ends with '\0'.
					mPipeClient.ReadMode = PipeTransmissionMode.Byte;
					if (!string.IsNullOrEmpty(this.mOauthString))
						this.SendToClient(mOauthString);
					break;
				}
				catch (Exception ex)
				{
					errCount++;
					if (errCount > maxTrytime)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The queue is drained inside the lock, reconnecting before each write when needed;
		/// returns true once it is empty.
		/// </summary>
		public bool SendMessage(string msg)
		{
			lock (this)
			{
				if (disposed) return false;
				concurrentQueue.Enqueue(msg);
				while (concurrentQueue.Count > 0)
				{
					if (mPipeClient == null || !mPipeClient.IsConnected || !mPipeClient.CanRead)
						TryContent(mMaxTrytime);
					if (this.disposed) return false;
					string outmsg;
					if (concurrentQueue.TryDequeue(out outmsg))
						this.SendToClient(outmsg);
				}
				return true;
			}
		}

		/// <summary>
		/// Unlike SendMessage it takes no lock and no queue.
		/// </summary>
		public bool SendMessageToSelf(string msg)
		{
			if (mPipeClient == null || !mPipeClient.IsConnected || !mPipeClient.CanRead)
				TryContent(mMaxTrytime);
			if (this.disposed) return false;
			this.SendToClient(msg);
			return true;
		}

		bool SendToClient(string msg)
		{
			if (this.mPipeClient == null) return false;

			// The '\0' marks the message end for the server's byte-mode reader: "hi" becomes the
			// bytes 0x68 0x69 0x00.
			var buffer = this.encoding.GetBytes(msg + "\0");
			try
			{
				this.mPipeClient.Write(buffer, 0, buffer.Length);
				this.mPipeClient.Flush();
				return true;
			}
			catch (Exception err) // Catch the IOException that is raised if the pipe is broken or disconnected.
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the server's reply to the last message, up to its '\0'.
		/// </summary>
		public string ReadPipeClient()
		{
			//创建管道读取流对象
			StreamReader sr = new StreamReader(this.mPipeClient, encoding);
			StringBuilder msg = new StringBuilder();
			char[] buffer;
			int length;
			//读取接受信息
			if (this.mWaitContented)
			{
				// Reads up to 512 chars at a time until the text ends with '\0'; a read of 0 means
				// the server closed and ends the loop.
				do
				{
					buffer = new char[512];
					length = sr.Read(buffer, 0, buffer.Length);
					msg.Append(new string(buffer, 0, length));
					if (length == 0) break;
				}
				while (msg[msg.Length - 1] != '\0');
				//跳出说明读到一条完整的回复，或者服务端已断开
				return msg.ToString().TrimEnd('\0');
			}
			else
			{
				if (!sr.EndOfStream)
				{
					char[] output = new char[sr.BaseStream.Length];
					while (sr.Read(output, 0, output.Length) > 0)
					{
						msg.Append(output);
					}
					msg.ToString();
				}
				return null;
			}
		}

		#region IDisposable Support

		public void Dispose()
		{
			lock (this)
			{

				if (this.mPipeClient != null)
				{
					// Only a connected, readable stream is flushed, drained and closed; the flag
					// below is set either way.
					if (mPipeClient.IsConnected && mPipeClient.CanRead)
					{
						this.mPipeClient.Flush();
						// Mono can't wait for the drain (PlatformNotSupportedException); the write is flushed.
						if (Type.GetType("Mono.Runtime") == null)
							this.mPipeClient.WaitForPipeDrain();
						this.mPipeClient.Close();
						this.mPipeClient.Dispose();
						mPipeClient = null;
					}
				}
				disposed = true;
			}
		}

		private void tryShutDownServer()
		{

		}
		#endregion
	}
}
