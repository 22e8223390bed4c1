/*
 * Captures the fetch-data range and file size from a Cloud Files callback into the context's
 * fields at construction.
 */
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal partial class TransferDataOperationContext
    {
        internal TransferDataOperationContext(CF_CALLBACK_INFO callbackInfo, CF_CALLBACK_PARAMETERS callbackParameters)
            : base(callbackInfo, callbackParameters)
        {
            // The optional range is the extra span the platform offers beyond the required one,
            // and it may be empty.
            this.optionalFileOffset = callbackParameters.FetchData.OptionalFileOffset;
            this.optionalLength = callbackParameters.FetchData.OptionalLength;
            this.fileSize = callbackInfo.FileSize;
        }
    }
}
