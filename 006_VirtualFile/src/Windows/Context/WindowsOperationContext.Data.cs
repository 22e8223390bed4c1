using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using VirtualFile.Windows.Engines;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal partial class WindowsOperationContext
    {
        protected readonly CF_CALLBACK_PARAMETERS callbackParameters;

        /// <summary>
        /// The bytes written to this context as a stream (see the conversion below), sent by TransferData.
        /// </summary>
        private readonly MemoryStream data = new MemoryStream();

        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        internal WindowsOperationContext()
        {
        }

        internal WindowsOperationContext(CF_CALLBACK_INFO callbackInfo, CF_CALLBACK_PARAMETERS callbackParameters)
        {
            this.callback = callbackInfo;
            this.callbackParameters = callbackParameters;
            this.processInfo = callbackInfo.ProcessInfo;
            this.priorityHint = callbackInfo.PriorityHint;
            this.fileId = callbackInfo.FileId;
            this.fileSize = callbackInfo.FileSize;
            this.itemId = new byte[callbackInfo.FileIdentity == IntPtr.Zero ? 0 : callbackInfo.FileIdentityLength];
            if (this.itemId.Length > 0)
                Marshal.Copy(callbackInfo.FileIdentity, this.itemId, 0, this.itemId.Length);
        }

        public IDictionary<string, object> Items { get; } = new Dictionary<string, object>();

        public CancellationToken CancellationToken => cancellation.Token;

        /// <summary>
        /// Full path of the item the request is about.
        /// </summary>
        internal string UserFileSystemPath => SyncProvider.GetFullPath(callback.NormalizedPath, callback.VolumeDosName);

        internal Engine Engine => engine;

        /// <summary>
        /// The context as the stream the fetched bytes are copied into.
        /// </summary>
        public static implicit operator Stream(WindowsOperationContext context) => context.data;

        /// <summary>
        /// Size of the chunks read from the source (4 KB, the filter's unit on Windows 10).
        /// </summary>
        internal int InfamousBufferSize() => 4096;

        /// <summary>
        /// Sends the bytes written to this context to the filter at the offset the request asked for.
        /// </summary>
        internal void TransferData(ResultContext context)
        {
            var bytes = data.ToArray();
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                var parameters = new CF_OPERATION_PARAMETERS
                {
                    TransferData = new CF_OPERATION_PARAMETERS.TRANSFERDATA
                    {
                        CompletionStatus = NTStatus.STATUS_SUCCESS,
                        Buffer = handle.AddrOfPinnedObject(),
                        Offset = callbackParameters.FetchData.RequiredFileOffset,
                        Length = bytes.Length
                    }
                };
                var info = OperationInfo(CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_DATA);
                ((HRESULT)CloudFilter.CfExecute(in info, ref parameters)).ThrowIfFailed();
            }
            finally
            {
                handle.Free();
            }
            data.SetLength(0);
        }

        /// <summary>
        /// Fails the data request, so the reading process gets an error instead of stale bytes.
        /// </summary>
        internal void AbortDataRequest(CF_CALLBACK_INFO callbackInfo, CF_CALLBACK_PARAMETERS parameters)
        {
            var opParam = new CF_OPERATION_PARAMETERS
            {
                TransferData = new CF_OPERATION_PARAMETERS.TRANSFERDATA
                {
                    CompletionStatus = NTStatus.STATUS_UNSUCCESSFUL,
                    Offset = parameters.FetchData.RequiredFileOffset,
                    Length = parameters.FetchData.RequiredLength
                }
            };
            var info = OperationInfo(CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_DATA, callbackInfo);
            CloudFilter.CfExecute(in info, ref opParam);
        }

        /// <summary>
        /// The request of this context is done.
        /// </summary>
        internal void Remove(string path)
        {
            ResultContext.EndTransfer(path);
        }

        protected unsafe CF_OPERATION_INFO OperationInfo(CF_OPERATION_TYPE type, CF_CALLBACK_INFO? callbackInfo = null)
        {
            var c = callbackInfo ?? this.callback;
            return new CF_OPERATION_INFO
            {
                StructSize = (uint)sizeof(CF_OPERATION_INFO),
                Type = type,
                ConnectionKey = c.ConnectionKey,
                TransferKey = c.TransferKey,
                CorrelationVector = c.CorrelationVector,
                SyncStatus = c.SyncStatus,
                RequestKey = c.RequestKey
            };
        }
    }
}
