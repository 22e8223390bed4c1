using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    /// <summary>
    /// A dehydration request: answered with ACK_DEHYDRATE, allowed or refused.
    /// </summary>
    internal class UpdateOperationContext : WindowsOperationContext
    {
        internal UpdateOperationContext(CF_CALLBACK_INFO callbackInfo, CF_CALLBACK_PARAMETERS callbackParameters)
            : base(callbackInfo, callbackParameters)
        {
        }

        /// <summary>
        /// Refuses the dehydration; the file keeps its content.
        /// </summary>
        internal void EventCancelled()
        {
            Acknowledge(NTStatus.STATUS_UNSUCCESSFUL);
        }

        /// <summary>
        /// Allows the dehydration; the placeholder keeps its logical size.
        /// </summary>
        internal void UpdateFile(long fileSize)
        {
            Acknowledge(NTStatus.STATUS_SUCCESS);
        }

        private void Acknowledge(NTStatus status)
        {
            var parameters = new CF_OPERATION_PARAMETERS
            {
                AckDehydrate = new CF_OPERATION_PARAMETERS.ACKDEHYDRATE
                {
                    CompletionStatus = status,
                    FileIdentity = callback.FileIdentity,
                    FileIdentityLength = callback.FileIdentityLength
                }
            };
            var info = OperationInfo(CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_DEHYDRATE);
            ((HRESULT)CloudFilter.CfExecute(in info, ref parameters)).ThrowIfFailed();
        }
    }
}
