using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using NoticeShared;

namespace FenviDex.Pipe
{
    public class NamedPipeClient : IDisposable
    {
        private readonly string TAG = "[NamedPipeClient]";
        /// <summary>
        /// Passing false omits the byte order mark, so no preamble bytes precede encoded text.
        /// </summary>
        private readonly Encoding encoding = new UTF8Encoding(false);

        private NamedPipeClientStream mPipeClient = null;
        private List<string> pipNames = null;
        /// <summary>
        /// Readonly, so only a constructor can assign it.
        /// </summary>
        private readonly string mOauthString = null;
        private bool disposed;

        public NamedPipeClient(string pipName, string oauthString = null)
        {
            pipNames = new List<string> { $"{Process.GetCurrentProcess().SessionId}_{pipName}", pipName };
            mOauthString = oauthString;
        }

        private void ContentServer()
        {
            foreach (var item in pipNames)
            {
                if (mPipeClient == null || !mPipeClient.IsConnected)
                {
                    try
                    {
                        mPipeClient = new NamedPipeClientStream(item);
                        mPipeClient.Connect(200);
                    }
                    catch
                    {
                        mPipeClient = null;
                    }
                }
            }
        }

        public bool SendMessage(string msg)
        {
            return SendMessageNoEncrypt(EncryptionHelpers.EncryptMsg(msg, mOauthString));
        }

        public bool SendMessageNoEncrypt(string msg)
        {
            try
            {
                ContentServer();
                if (mPipeClient == null || !mPipeClient.IsConnected) return false;
                var buffer = encoding.GetBytes(msg + '\0');
                mPipeClient.Write(buffer, 0, buffer.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                mPipeClient?.Dispose();
                disposed = true;
            }
        }
    }
}
