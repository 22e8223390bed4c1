using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal partial class ValidateDataOperationContext
    {
        internal ValidateDataOperationContext(CF_CALLBACK_INFO callbackInfo, CF_CALLBACK_PARAMETERS callbackParameters)
            : base(callbackInfo, callbackParameters)
        {
            this.explicitHydration = callbackParameters.ValidateData.Flags.HasFlag(CF_CALLBACK_VALIDATE_DATA_FLAGS.CF_CALLBACK_VALIDATE_DATA_FLAG_EXPLICIT_HYDRATION);
        }
    }
}
