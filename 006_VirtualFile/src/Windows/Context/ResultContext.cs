/*
 * Base class for result contexts that reply to a single Cloud Files callback. Each send follows
 * the same steps. It builds a CF_OPERATION_INFO from the stored callback's keys, puts the
 * parameters into an operation-parameter value, calls CfExecute, and turns a failing status into
 * an exception with ThrowIfFailed. ReportProgress sends hydration progress. The two internal
 * ReportStatus overloads complete an operation with an empty data block, either with success or
 * with a caller-given code. The public virtual ReportStatus does nothing here and exists for
 * subclasses to override.
 */
using System;
using VirtualFile.Interface.ResultContext;
using VirtualFile.Windows.Engines;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal partial class ResultContext : IResultContext
    {
        /// <summary>
        /// Copied at construction. Every operation sent from this context reuses its ConnectionKey
        /// and TransferKey.
        /// </summary>
        protected readonly CF_CALLBACK_INFO callback;
        protected readonly Engine engine;

        internal ResultContext(CF_CALLBACK_INFO callback, Engine engine)
        {
            this.callback = callback; 
            this.engine = engine;  
        }

        public void ReportProgress(long total, long completed)
        {
            unsafe
            {
                // In progress while fewer than total bytes are done; finished otherwise.
                CF_SYNC_PROVIDER_STATUS providerStatus = CF_SYNC_PROVIDER_STATUS.CF_PROVIDER_STATUS_TRANSFER_COMPLETED;

                //provide hydration progress
                try
                {
                    // For example, total 1000 with completed 400 gives TRANSFER_IN_PROGRESS.
                    // Completed 1000, or total 0, leaves TRANSFER_COMPLETED.
                    if (0 < total && completed < total)
                    {
                        providerStatus = CF_SYNC_PROVIDER_STATUS.CF_PROVIDER_STATUS_TRANSFER_IN_PROGRESS;
                    }
                } catch
                {
                }

                // Only the connection and transfer keys are set here. The other sends also copy
                // CorrelationVector, SyncStatus and RequestKey.
                CF_OPERATION_INFO OpInfo = new CF_OPERATION_INFO()
                {
                    Type = CF_OPERATION_TYPE.CF_OPERATION_TYPE_REPORT_PROGRESS,
                    StructSize = (uint)sizeof(CF_OPERATION_INFO),
                    ConnectionKey = this.callback.ConnectionKey,
                    TransferKey = this.callback.TransferKey
                };

                CF_OPERATION_PARAMETERS.REPORTPROGRESS reportProgress = new CF_OPERATION_PARAMETERS.REPORTPROGRESS()
                {
                    ProviderStatus = providerStatus,
                    TotalAcrossAllTransfers = total,
                    ProgressCompleted = completed,
                    ProgressTotal = total
                };

                // This replaces the progress parameters held in the shared opParam field before it
                // is passed by ref.
                this.opParam.ReportProgress = reportProgress;

                var operationStatus = CloudFilter.CfExecute(OpInfo, ref this.opParam);

                ThrowIfFailed(operationStatus);
            }
        }

        /// <summary>
        /// Completes the callback's operation with STATUS_SUCCESS and an empty transfer: Length and
        /// Offset are 0 and Buffer comes from an empty span. opParam is taken by value, so setting
        /// TransferData changes only this copy.
        /// </summary>
        internal void ReportStatus(CF_OPERATION_PARAMETERS opParam, CF_OPERATION_TYPE operationType)
        {
            unsafe
            {
                CF_OPERATION_INFO opInfo = new CF_OPERATION_INFO()
                {
                    StructSize = (uint)sizeof(CF_OPERATION_INFO),
                    Type = operationType,
                    ConnectionKey = this.callback.ConnectionKey,
                    TransferKey = this.callback.TransferKey,
                    CorrelationVector = this.callback.CorrelationVector,
                    SyncStatus = this.callback.SyncStatus,
                    RequestKey = this.callback.RequestKey
                };

                ReadOnlySpan<byte> data = new ReadOnlySpan<byte>();

                CF_OPERATION_PARAMETERS.TRANSFERDATA opdata = new CF_OPERATION_PARAMETERS.TRANSFERDATA()
                {
                    CompletionStatus = NTStatus.STATUS_SUCCESS,
                    Buffer = (IntPtr)data.GetPointer(),
                    Length = 0,
                    Offset = 0
                };

                opParam.TransferData = opdata;

                var operationStatus = CloudFilter.CfExecute(opInfo, ref opParam);

                ThrowIfFailed(operationStatus);
            }

        }

        /// <summary>
        /// Works like the two-argument overload, except that CompletionStatus is built from code. A
        /// non-success code therefore tells the platform that the operation failed. Length stays 0,
        /// so no bytes of msg are counted as data.
        /// </summary>
        internal void ReportStatus(CF_OPERATION_PARAMETERS opParam, CF_OPERATION_TYPE operationType, string msg, uint code)
        {
            unsafe
            {
                CF_OPERATION_INFO opInfo = new CF_OPERATION_INFO()
                {
                    StructSize = (uint)sizeof(CF_OPERATION_INFO),
                    Type = operationType,
                    ConnectionKey = this.callback.ConnectionKey,
                    TransferKey = this.callback.TransferKey,
                    CorrelationVector = this.callback.CorrelationVector,
                    SyncStatus = this.callback.SyncStatus,
                    RequestKey = this.callback.RequestKey
                };

                fixed (char* dataPtr = msg)
                {
                    CF_OPERATION_PARAMETERS.TRANSFERDATA opdata = new CF_OPERATION_PARAMETERS.TRANSFERDATA()
                    {
                        CompletionStatus = new NTStatus(code),
                        Buffer = (IntPtr)dataPtr,
                        Length = 0,
                        Offset = 0
                    };

                    opParam.TransferData = opdata;
                }

            var operationStatus = CloudFilter.CfExecute(opInfo, ref opParam);

                ThrowIfFailed(operationStatus);
            }
        }

        /// <summary>
        /// Callers pass NTStatus values, which reach this parameter through a conversion to
        /// HRESULT. A failing value throws.
        /// </summary>
        protected static void ThrowIfFailed(HRESULT status)
        {
           status.ThrowIfFailed();
        }

        /// <summary>
        /// The delete, rename and transfer-data contexts override this to call the four-argument
        /// overload with their own operation type.
        /// </summary>
        public virtual void ReportStatus(string message, uint code)
        {
        }
    }
}
