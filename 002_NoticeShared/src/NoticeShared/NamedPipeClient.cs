/*
 * Sends encrypted, NUL-terminated UTF-8 messages over a named pipe and reports success as a bool
 * instead of throwing. The connection is opened lazily, reused across sends, and rebuilt once per
 * send if it has dropped.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;

namespace NoticeShared
{
	public class NamedPipeClient : IDisposable
	{

		private NamedPipeClientStream mPipeClient;
		readonly string mOauthString;
		readonly string TAG = "NamedPipeClient";
		readonly Encoding encoding = Encoding.UTF8;
		System.Collections.Generic.List<string> pipNames = new System.Collections.Generic.List<string>();
		bool disposed = false;

		public NamedPipeClient(string pipName, string oauthString = null)
		{
			// The session-prefixed name is added first, so it is tried before the plain name.
			pipNames.Add($"{Process.GetCurrentProcess().SessionId}_{pipName}");
			pipNames.Add(pipName);
			mOauthString = oauthString;
		}

		void ContentServer()
		{
			if (mPipeClient == null)
			{
				foreach (var item in pipNames)
				{
					// Once one name connects, the remaining names are skipped.
					if (mPipeClient == null || !mPipeClient.IsConnected)
					{
						try
						{
							mPipeClient = new NamedPipeClientStream(item);
							// Waits at most 200 ms per name; a failed attempt resets the field so
							// the next name is tried.
							mPipeClient.Connect(200);
						}
						catch
						{
							mPipeClient = null;
							continue;
						}
					}
				}
			}
		}

		/// <summary> 发送消息
		/// 根据发送的是否成功返回
		/// </summary>
		/// <param name="msg">发送的字符串消息</param>
		public bool SendMessage(string msg)
		{
			try
			{
				// The terminator is appended after encryption.
				msg = EncryptionHelpers.EncryptMsg(msg, mOauthString) + '\0';
				ContentServer();
				if (mPipeClient == null) return false;
				if (!mPipeClient.IsConnected)
				{
					// Discards the stale stream so ContentServer, which only acts on null, will
					// reconnect.
					mPipeClient.Dispose();
					mPipeClient = null;
					ContentServer();
					if (mPipeClient == null) return false;
				}
				if (mPipeClient.IsConnected)
				{
					mPipeClient.ReadMode = PipeTransmissionMode.Byte;
					var buffer = encoding.GetBytes(msg);
					mPipeClient.Write(buffer, 0, buffer.Length);
				}
				return true;
			}
			catch (Exception e)
			{
				return false;
			}
		}

		public void Dispose()
		{
			if (!disposed)
			{
				if (mPipeClient != null)
				{
					mPipeClient.Dispose();
					disposed = true;
				}
			}

		}
	}
}
