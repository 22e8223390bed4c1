/*
 * Builds the validate-data context from a Cloud Files callback, recording whether hydration was
 * explicit and deriving a changed flag from the placeholder's live state.
 */
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal partial class ValidateDataOperationContext
    {
        /// <summary>
        /// The file's data changed when its placeholder is no longer in sync.
        /// </summary>
        public VirtualFile.Interface.OperationContext.ValidatedFile File =>
            new VirtualFile.Interface.OperationContext.ValidatedFile(((Placeholder.PlaceholderItem.GetItem(UserFileSystemPath)?.GetState() ?? PlaceholderState.Invalid) & PlaceholderState.InSync) == 0);

        /// <summary>
        /// Reads the ValidateData member of the parameters union, which only holds meaning for a
        /// validate-data callback.
        /// </summary>
        internal ValidateDataOperationContext(CF_CALLBACK_INFO callbackInfo, CF_CALLBACK_PARAMETERS callbackParameters)
            : base(callbackInfo, callbackParameters)
        {
            // True only when the platform set the explicit-hydration flag for this request.
            this.explicitHydration = callbackParameters.ValidateData.Flags.HasFlag(CF_CALLBACK_VALIDATE_DATA_FLAGS.CF_CALLBACK_VALIDATE_DATA_FLAG_EXPLICIT_HYDRATION);
        }
    }
}
