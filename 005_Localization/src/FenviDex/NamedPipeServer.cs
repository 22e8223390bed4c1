/*
 * Runs a named-pipe server that accepts one client at a time, reads its text, passes each complete
 * request to the supplied handler and writes the handler's reply back. StartPipeServer loops: it
 * creates a pipe instance, waits for a client and hands the stream to HandClientConnection. That
 * method accumulates chunks until a CompletedData built from them is valid, then HandCompleteData
 * checks the optional auth string and SendMsg writes the reply. StopPipeServer sets the shared
 * isStop flag, then connects as a client itself so the blocked wait returns and the loop can end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

//C#使用命名管道在本地上两个进程间通讯

namespace FenviDex
{
    public class NamedPipeServer
    {
        private readonly string TAG = "NamedPipeServer";

        private readonly Encoding encoding = Encoding.UTF8;

        //连接进来，数据读的进度
        private readonly int pipeBuffLength = 512;

        /// <summary>
        /// Holds the instance currently waiting or being served; SendMsg writes replies to every
        /// stream in it.
        /// </summary>
        private readonly List<NamedPipeServerStream> serverPool;

        //设置一个管道名称
        private readonly string mPipName;

        //交互的一个字段，相互校验是否是相互想要的连接，没有授权读取不到想要的信息
        private readonly string mOauthString;
        private readonly Func<string, string> mReceiveAct;
        private readonly Func<int, string, string> mEncrypt;

        /// <summary>
        /// Checked by the accept loop and the read loop; only StopPipeServer sets it.
        /// </summary>
        private bool isStop = false;

        /// <summary>
        /// The pipe name and handler are checked before anything is stored; oauthString and encrypt
        /// may stay null, which turns off the auth check and reply transformation.
        /// </summary>
        public NamedPipeServer(string pipName, Func<string, string> receiveAct, string oauthString = null, Func<int, string, string> encrypt = null)
        {
            pipName.CheckEmptyOrNull();
            receiveAct.CheckNull(nameof(receiveAct));

            mPipName = pipName;
            mOauthString = oauthString;
            mReceiveAct = receiveAct;
            mEncrypt = encrypt;

            serverPool = new List<NamedPipeServerStream>();
        }

        /// <summary>
        /// 创建允许传入消息的 Windows 命名管道。
        /// </summary>
        protected NamedPipeServerStream CreateNamedPipeServerStream()
        {
            //Mono 不支持管道 ACL（WindowsIdentity.User、PipeSecurity），此时不带 ACL 创建
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Allows up to 254 server instances under this name, in byte mode, with
                // asynchronous I/O and 512-byte in and out buffers.
                return new NamedPipeServerStream(mPipName, PipeDirection.InOut, 254, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, pipeBuffLength, pipeBuffLength);
            }
            //用户操作员模式
            var pipeSecurity = new PipeSecurity();

            // The ACL grants full control only to the current user's SID, so other accounts are
            // not given access to the pipe.
            var logonSid = WindowsIdentity.GetCurrent().User;
            var psRule = new PipeAccessRule(logonSid, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
            pipeSecurity.AddAccessRule(psRule);
            //PipeMode.Byte：指示以字节流的形式从管道读取数据
            //PipeOptions.Asynchronous：异步执行读取操作
            var namedPipeServerStream = new NamedPipeServerStream(mPipName,
                 PipeDirection.InOut,
                  254,
                  PipeTransmissionMode.Byte,
                  PipeOptions.Asynchronous, pipeBuffLength, pipeBuffLength, pipeSecurity, HandleInheritability.Inheritable);

            return namedPipeServerStream;
        }

        //创建一个线程池，池中装NamedPipeServerStream 
        // 防止使用一个管道连接进来进行交互，但是注意管道只能一个进程使用
        /// 销毁对象
        protected void DistroyObject(NamedPipeServerStream npss)
        {
            if (null == npss)
            {
                return;
            }

            //如果正在连接，则让它断开连接
            //作用是让连接中的连接客户端退出连接；
            if (npss.IsConnected)
            {
                npss.Disconnect();
            }

#pragma warning disable CA1416
            npss.Dispose();
#pragma warning restore CA1416
        }

        //异步阻塞监听线程
        public void StartPipeServer()
        {
            // The delegate is invoked directly, so the loop runs on the calling thread and blocks
            // it until stopped; AsyncStartPipeServer moves it onto the thread pool.
            new System.Threading.ThreadStart(delegate
            {
                NamedPipeServerStream handled = null;
                while (!isStop)
                {
                    // The new instance is created before the previous one is disposed, so a client
                    // connecting between two iterations still finds the pipe name.
                    NamedPipeServerStream pipeServer1 = CreateNamedPipeServerStream();
                    serverPool.Add(pipeServer1);
                    //新实例建好后才销毁上一个已处理完的，管道名不会有片刻没有实例
                    DistroyObject(handled);
                    //阻塞线程，监听客户端的连接
                    pipeServer1.WaitForConnection();
                    //处理这个客户端的连接
                    HandClientConnection(pipeServer1);
                    // Removal happens only after the client is fully handled, so replies sent
                    // during handling still reach this stream.
                    lock (serverPool)
                    {
                        serverPool.Remove(pipeServer1);
                    }
                    handled = pipeServer1;
                }
                // After stop, the last served instance and anything still pooled are disconnected
                // and disposed.
                DistroyObject(handled);
                foreach (NamedPipeServerStream pns in serverPool)
                {
                    DistroyObject(pns);
                }
            })();
        }

        /// <summary>
        /// 当客户端连接
        /// </summary>
        private void HandClientConnection(NamedPipeServerStream pipeServer)
        {
            //数据最后返回完整的数据
            StringBuilder stringBuilder = new StringBuilder();

            while (!isStop)
            {
                while (true)
                {
                    int num = 0;
                    // Each read returns at most 512 bytes, so one request can span several
                    // iterations before it becomes valid.
                    byte[] readBuffer = new byte[pipeBuffLength];
                    try
                    {
                        //Read => Messages Request
                        Task<int> numT = pipeServer.ReadAsync(readBuffer, 0, pipeBuffLength, new System.Threading.CancellationToken());
                        num = numT.Result;
                    }
                    catch
                    {
                        // A failed read abandons the connection, and text already buffered is not
                        // handled.
                        return;
                    }
                    // A zero-byte read means the client closed its end, so reading stops.
                    if (0 == num)
                    {
                        break;
                    }
                    string text = encoding.GetString(readBuffer, 0, num);
                    stringBuilder.Append(text);
                    //请求已完整：马上应答，客户端读完应答后才断开
                    CompletedData cd = new CompletedData(stringBuilder.ToString());
                    // Validity is rechecked after every chunk; a valid request is answered at once
                    // and the buffer is cleared for the next request on the same connection.
                    if (cd.IsValid())
                    {
                        stringBuilder.Clear();
                        HandCompleteData(cd);
                    }
                }

                // Whatever text is left when the client closes is treated as one final request; an
                // empty buffer is ignored.
                HandMsg(stringBuilder);
                break;
            }
        }

        private void HandMsg(StringBuilder stringBuilder)
        {
            if (stringBuilder.Length <= 0)
            {
                return;
            }
            //完整的数据
            string str = stringBuilder.ToString();
            stringBuilder.Clear();
            //把读到的数据传递到相应的方法去处理
            CompletedData cd = new CompletedData(str);
            HandCompleteData(cd);
        }

        //处理客户端发来的消息的方法
        private void HandCompleteData(CompletedData cd)
        {
            if (null == cd || !cd.IsValid())
            {
                return;
            }

            // With no auth string every valid request is answered; otherwise a request whose
            // OauthStr differs gets no reply at all.
            if (string.IsNullOrEmpty(mOauthString) || mOauthString.Equals(cd.OauthStr))
            {
                // 把处理过的消息返回给客户端
                string temp = mReceiveAct(cd.Message);
                // A null or empty handler result is sent back as an empty message.
                cd.Message = temp.IsEmptyOrNull() ? "" : temp;
                SendMsg(cd);
            }
        }

        private void SendMsg(CompletedData cd)
        {
            // When set, the encrypt function receives the request's Version and the full
            // serialized reply.
            string str = mEncrypt == null ? cd.GetCompleteData() : mEncrypt(cd.Version, cd.GetCompleteData());
            byte[] buffer = encoding.GetBytes(str);

            //通过它进行消息的发送,多线程异步发送
            lock (serverPool)
            {
                // Write failures are swallowed, so one broken stream does not stop writes to the
                // others.
                foreach (NamedPipeServerStream item in serverPool)
                {
                    try
                    {
                        //写入数据
                        Task awaiter = item.WriteAsync(buffer, 0, buffer.Length);
                        awaiter.Wait();
                        awaiter.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public Task AsyncStartPipeServer()
        {
            return Task.Run(() => StartPipeServer());
        }

        //client close the pipe
        public void StopPipeServer()
        {
            Console.WriteLine("server stop");
            // The flag is set first, so the wake-up connection made next is the last one the loop
            // accepts.
            isStop = true;
            bt();
        }

        private void bt()
        {
            // Its content only needs to reach the server; its purpose is to make the blocked
            // WaitForConnection return.
            CompletedData cd = new CompletedData(1, null, "fsdfs", "sdf");
            //命名管道客户端
            NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", mPipName,
                                  PipeDirection.InOut, PipeOptions.None,
                                  TokenImpersonationLevel.Impersonation);

            // The client waits at most 120 ms to connect.
            pipeClient.Connect(120);
            //创建流读写器
            StreamWriter sw = new StreamWriter(pipeClient, encoding, 512);
            sw.Write(cd.GetCompleteData());
            sw.Flush();
            pipeClient.Close();
        }
    }
}
