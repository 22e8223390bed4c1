/*
 * Tests the contexts that report back to the cloud filter API. Each test connects a sync root at
 * "/root" with no callbacks registered, so the key only identifies the connection. A handler on
 * the Executed event records operations for that key while the context's methods are called. The
 * handler is removed in finally so later tests do not record into a stale list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using VirtualFile.Windows.Context;
using Xunit;
using static Vanara.PInvoke.CldApi;

namespace Program.Tests.VirtualFile
{
    public class ResultContextTests
    {
        [Fact]
        public void ReportProgress_is_in_progress_until_all_bytes_are_done()
        {
            // The callback table holds only the END marker, so no callbacks are registered.
            CfConnectSyncRoot("/root", new[] { CF_CALLBACK_REGISTRATION.CF_CALLBACK_REGISTRATION_END }, IntPtr.Zero, CF_CONNECT_FLAGS.CF_CONNECT_FLAG_NONE, out var key).ThrowIfFailed();
            var seen = new List<CF_SYNC_PROVIDER_STATUS>();
            Action<CF_OPERATION_INFO, CF_OPERATION_PARAMETERS> record = (info, p) =>
            {
                // Executed can also carry operations from other connections, so only this test's
                // key is recorded.
                if (info.ConnectionKey.Handle == key.Handle) seen.Add(p.ReportProgress.ProviderStatus);
            };
            Executed += record;
            try
            {
                var context = new ResultContext(new CF_CALLBACK_INFO { ConnectionKey = key }, null);
                // 40 of 100 bytes reports in progress, and 100 of 100 reports completed.
                context.ReportProgress(100, 40);
                context.ReportProgress(100, 100);
                Assert.Equal(new[] { CF_SYNC_PROVIDER_STATUS.CF_PROVIDER_STATUS_TRANSFER_IN_PROGRESS, CF_SYNC_PROVIDER_STATUS.CF_PROVIDER_STATUS_TRANSFER_COMPLETED }, seen.ToArray());

                CfDisconnectSyncRoot(key);
                // Reporting on a disconnected key must throw.
                Assert.ThrowsAny<Exception>(() => context.ReportProgress(1, 1));
            }
            finally
            {
                Executed -= record;
            }
        }

        [Fact]
        public void ReturnData_sends_each_chunk_at_its_own_file_offset()
        {
            CfConnectSyncRoot("/root", new[] { CF_CALLBACK_REGISTRATION.CF_CALLBACK_REGISTRATION_END }, IntPtr.Zero, CF_CONNECT_FLAGS.CF_CONNECT_FLAG_NONE, out var key).ThrowIfFailed();
            var seen = new List<string>();
            Action<CF_OPERATION_INFO, CF_OPERATION_PARAMETERS> record = (info, p) =>
            {
                if (info.ConnectionKey.Handle != key.Handle) return;
                // Copies Length bytes from the transfer buffer and records them with their offset,
                // for example "4:efgh".
                var bytes = new byte[p.TransferData.Length];
                Marshal.Copy(p.TransferData.Buffer, bytes, 0, bytes.Length);
                seen.Add(p.TransferData.Offset + ":" + Encoding.ASCII.GetString(bytes));
            };
            Executed += record;
            try
            {
                var context = new TransferDataResultContext(new CF_CALLBACK_INFO { ConnectionKey = key }, null);
                var file = Encoding.ASCII.GetBytes("abcdefgh");
                // Each chunk's start in the file, 0 and then 4 in "abcdefgh", must come through as
                // its transfer offset.
                context.ReturnData(file, 0, 4);
                context.ReturnData(file, 4, 4);
                Assert.Equal(new[] { "0:abcd", "4:efgh" }, seen.ToArray());
            }
            finally
            {
                Executed -= record;
                // Disconnecting in finally frees the root even when an assert fails. In the first
                // test the disconnect is part of the check itself.
                CfDisconnectSyncRoot(key);
            }
        }
    }
}
