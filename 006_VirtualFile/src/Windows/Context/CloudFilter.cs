using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    /// <summary>
    /// CfExecute with the result as an NTSTATUS, the way the reply contexts check it.
    /// </summary>
    internal static class CloudFilter
    {
        internal static NTStatus CfExecute(in CF_OPERATION_INFO operationInfo, ref CF_OPERATION_PARAMETERS parameters)
        {
            return ToNTStatus(CldApi.CfExecute(in operationInfo, ref parameters));
        }

        /// <summary>
        /// For replies without parameters (ACK_DELETE, ACK_RENAME): null sends an empty parameter block.
        /// </summary>
        internal static unsafe NTStatus CfExecute(in CF_OPERATION_INFO operationInfo, CF_OPERATION_PARAMETERS* parameters)
        {
            var p = parameters == null ? new CF_OPERATION_PARAMETERS() : *parameters;
            return ToNTStatus(CldApi.CfExecute(in operationInfo, ref p));
        }

        private static NTStatus ToNTStatus(HRESULT hr)
        {
            return hr.Succeeded ? NTStatus.STATUS_SUCCESS : new NTStatus(unchecked((uint)(int)hr));
        }
    }
}
