/*
 * Answers a Cloud Files delete notification for one callback. ReturnConfirmationResult
 * acknowledges the delete through CfExecute, using the keys copied from the callback. If
 * ReturnErrorResult was called first, ReturnConfirmationResult sends nothing. ReportStatus instead
 * sends the caller's code under the ACK_DELETE operation type that the constructor stores.
 */
using VirtualFile.Interface.ResultContext;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal class DeleteConfirmationResultContext : ResultContext, IConfirmationResultContext
    {
        /// <summary>
        /// Set only by ReturnErrorResult and never reset here. Once it is true, every later
        /// ReturnConfirmationResult on this context returns without contacting the platform.
        /// </summary>
        private bool isError;

        /// <summary>
        /// A refusal (ReportStatus with an error code) is sent as the acknowledgement itself.
        /// </summary>
        internal DeleteConfirmationResultContext(CF_CALLBACK_INFO callback, VirtualFile.Windows.Engines.Engine engine) : base(callback, engine)
        {
            operationType = CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_DELETE;
        }

        public void ReturnConfirmationResult()
        {
            if (!this.isError)
            {
                unsafe
                {
                    var operationInfo = new CF_OPERATION_INFO()
                    {
                        Type = CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_DELETE,
                        StructSize = (uint)sizeof(CF_OPERATION_INFO),
                        ConnectionKey = this.callback.ConnectionKey,
                        TransferKey = this.callback.TransferKey,
                        CorrelationVector = this.callback.CorrelationVector,
                        RequestKey = this.callback.RequestKey,
                    };
                    // No operation parameters are passed, so the acknowledgement carries only the
                    // callback's keys. A failing status is turned into an exception by
                    // ThrowIfFailed.
                    Vanara.PInvoke.NTStatus status = CloudFilter.CfExecute(in operationInfo, null);
                    ThrowIfFailed(status);
                }
            }
        }

        public VirtualFile.Interface.ResultContext.PartialConfirmationResult PartialMoveResult { get; set; }

        public VirtualFile.Interface.ResultContext.PartialConfirmationResult Partialdeletion { get; set; }

        public void ReturnErrorResult()
        {
            isError = true;
        }

        public override void ReportStatus(string message, uint code)
        {
            // Sends the code under ACK_DELETE. The base overload turns the code into the
            // CompletionStatus of the reply.
            base.ReportStatus(this.opParam, operationType, message, code);
        }
    }
}
