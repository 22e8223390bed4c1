/*
 * Acknowledges a validate-data callback. ReturnValidationResult sends an ACK_DATA operation for
 * the given byte range with the callback's keys. The range is accepted with success or rejected
 * with an error status, depending on the valid argument. IsValid is a separate settable flag that
 * ReturnValidationResult does not read.
 */
using Microsoft.Win32.SafeHandles;
using VirtualFile.Interface.ResultContext;
using VirtualFile.Windows.Engines;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal class ValidateDataResultContext : ResultContext, IValidateDataResultContext
    {
        private readonly CF_CALLBACK_PARAMETERS.VALIDATEDATA validate;
        private bool explicitHydration;

        internal ValidateDataResultContext(CF_CALLBACK_INFO callback, Engine engine) : base(callback, engine)
        {
        }

        public bool GetExplicitHydration()
        {
            return true;
        }

        private void SetExplicitHydration(bool explicitHydration)
        {
            
        }

        public bool IsValid { get; set; }

        public void ReturnValidationResult(long offset, long length, bool valid)
        {
            // For example, valid false for offset 0 and length 65536 acknowledges that range with
            // STATUS_INVALID_PARAMETER, failing it. valid true acknowledges the same range with
            // STATUS_SUCCESS.
            NTStatus ntStatus = valid ? NTStatus.STATUS_SUCCESS : NTStatus.STATUS_INVALID_PARAMETER;

            unsafe
            {
                CF_OPERATION_INFO opInfo = new CF_OPERATION_INFO()
                {
                    StructSize = (uint)sizeof(CF_OPERATION_INFO),
                    Type = CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_DATA,
                    ConnectionKey = this.callback.ConnectionKey,
                    TransferKey = this.callback.TransferKey,
                    CorrelationVector = this.callback.CorrelationVector,
                    SyncStatus = this.callback.SyncStatus,
                    RequestKey = this.callback.RequestKey,
                };

                CF_OPERATION_PARAMETERS.ACKDATA ackData = new CF_OPERATION_PARAMETERS.ACKDATA()
                {
                    CompletionStatus = ntStatus,
                    Offset = offset,
                    Length = length
                };

                // Stored in the shared opParam field and passed by ref. A failing result from
                // CfExecute is thrown.
                this.opParam.AckData = ackData;

                var operationStatus = CloudFilter.CfExecute(in opInfo, ref this.opParam);

                ThrowIfFailed(operationStatus);
            }
        }
    }
}
