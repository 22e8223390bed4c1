/*
 * Declares a disposable client for a named pipe, holding a pipe client stream, a list of pipe
 * names, an optional oauth string and a disposed flag.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;

namespace FenviDex.Pipe
{
    public class NamedPipeClient : IDisposable
    {
        private readonly string TAG = "[NamedPipeClient]";
        /// <summary>
        /// Passing false leaves out the byte-order mark, so encoded messages begin directly with
        /// their text bytes.
        /// </summary>
        private readonly Encoding encoding = new UTF8Encoding(false);

        private NamedPipeClientStream mPipeClient = null;
        private List<string> pipNames = null;
        private readonly string mOauthString = null;
        private bool disposed;

        public NamedPipeClient(string pipName, string oauthString = null)
        {
        }

        private void ContentServer()
        {
        }

        public bool SendMessage(string msg)
        {
            return true;
        }

        public bool SendMessageNoEncrypt(string msg)
        {
            return true;
        }

        public void Dispose()
        {

        }
    }
}
