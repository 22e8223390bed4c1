using VirtualFile.Interface.ResultContext;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    /// <summary>
    /// Acknowledges a rename request. The acknowledgement is sent unless ReturnErrorResult was
    /// called first.
    /// </summary>
    internal class RenameConfirmationResultContext : ResultContext, IConfirmationResultContext
    {
        private bool isError;

        /// <summary>
        /// A refusal (ReportStatus with an error code) is sent as the acknowledgement itself.
        /// </summary>
        internal RenameConfirmationResultContext(CF_CALLBACK_INFO callback, VirtualFile.Windows.Engines.Engine engine) : base(callback, engine)
        {
            operationType = CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_RENAME;
        }

        public void ReturnConfirmationResult()
        {
            if (!this.isError)
            {
                unsafe
                {
                    var operationInfo = new CF_OPERATION_INFO()
                    {
                        Type = CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_RENAME,
                        StructSize = (uint)sizeof(CF_OPERATION_INFO),
                        ConnectionKey = this.callback.ConnectionKey,
                        TransferKey = this.callback.TransferKey,
                        CorrelationVector = this.callback.CorrelationVector,
                        RequestKey = this.callback.RequestKey,
                    };
                    // ACK_RENAME needs no parameter block, so null is passed.
                    Vanara.PInvoke.NTStatus status = CloudFilter.CfExecute(in operationInfo, null);
                    ThrowIfFailed(status);
                }
            }
        }

        public VirtualFile.Interface.ResultContext.PartialConfirmationResult PartialMoveResult { get; set; }

        public VirtualFile.Interface.ResultContext.PartialConfirmationResult Partialdeletion { get; set; }

        public void ReturnErrorResult()
        {
            // Must run before ReturnConfirmationResult to suppress the acknowledgement.
            isError = true;
        }

        public override void ReportStatus(string message, uint code)
        {
            base.ReportStatus(this.opParam, operationType, message, code);
        }
    }
}
