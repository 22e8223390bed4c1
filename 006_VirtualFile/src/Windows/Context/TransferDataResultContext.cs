/*
 * Returns file content for a fetch-data callback. ReturnData sends a slice of the caller's buffer
 * as a TRANSFER_DATA operation tied to the callback's keys. ReportStatus sends a status code under
 * the context's operationType through the base class.
 */
using System;
using VirtualFile.Interface.ResultContext;
using VirtualFile.Windows.Engines;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal class TransferDataResultContext : ResultContext, ITransferDataResultContext
    {
        protected readonly CF_CALLBACK_PARAMETERS.FETCHDATA fetchdata;

        internal TransferDataResultContext(CF_CALLBACK_INFO callback, Engine engine) : base(callback, engine)
        {
        }

        public void ReturnData(byte[] buffer, long offset, long length)
        {
            // The completion status for returned data is always STATUS_SUCCESS.
            NTStatus status = NTStatus.STATUS_SUCCESS;

            unsafe
            {
                CF_OPERATION_INFO opInfo = new CF_OPERATION_INFO()
                {
                    StructSize = (uint)sizeof(CF_OPERATION_INFO),
                    Type = CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_DATA,
                    ConnectionKey = this.callback.ConnectionKey,
                    TransferKey = this.callback.TransferKey,
                    CorrelationVector = this.callback.CorrelationVector,
                    SyncStatus = this.callback.SyncStatus,
                    RequestKey = this.callback.RequestKey,
                };

                // offset is used twice: as the start index inside buffer and as the file offset
                // sent to the platform. Index offset of buffer must therefore hold that file byte.
                // For example, offset 4096 with length 4096 needs a buffer of at least 8192 bytes.
                ReadOnlySpan<byte> data = new ReadOnlySpan<byte>(buffer, (int)offset, (int)length);
                
                // The array stays pinned until CfExecute has read it.
                fixed (byte* dataPtr = data)
                {
                    CF_OPERATION_PARAMETERS.TRANSFERDATA opdata = new CF_OPERATION_PARAMETERS.TRANSFERDATA()
                    {
                        CompletionStatus = status,
                        Buffer = (IntPtr)dataPtr,
                        Offset = offset,
                        Length = length
                    };

                    this.opParam.TransferData = opdata;

                    // The data is passed through the shared opParam field by ref. A failing status
                    // throws before the fixed block releases the pin.
                    var operationStatus = CloudFilter.CfExecute(opInfo, ref this.opParam);

                    ThrowIfFailed(operationStatus);
                }
            }
            
        }

        public override void ReportStatus(string message, uint code)
        {
            base.ReportStatus(this.opParam, operationType, message, code);
        }

    }
}
