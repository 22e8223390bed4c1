using System;
using System.IO;
using VirtualFile.Windows.Placeholder;
using Xunit;
using static Vanara.PInvoke.CldApi;

namespace Program.Tests.VirtualFile
{
    public class PlaceholderStateTests
    {
        private static CF_PLACEHOLDER_STATE State(string path)
        {
            using var handle = path.GetSafeHandle();
            return (CF_PLACEHOLDER_STATE)PlaceholderItem.GetState(handle);
        }

        [Fact]
        public void Convert_sync_dehydrate_and_revert_change_the_state_flags()
        {
            // GetTempFileName creates an empty ordinary file, so it starts with no placeholder
            // states.
            var path = Path.GetTempFileName();
            try
            {
                Assert.Equal(CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_NO_STATES, State(path));
                using var handle = path.GetSafeHandle();

                // The MARK_IN_SYNC flag sets IN_SYNC together with PLACEHOLDER.
                CfConvertToPlaceholder(handle, IntPtr.Zero, 0, CF_CONVERT_FLAGS.CF_CONVERT_FLAG_MARK_IN_SYNC, out _).ThrowIfFailed();
                Assert.Equal(CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_PLACEHOLDER | CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_IN_SYNC, State(path));

                CfSetInSyncState(handle, CF_IN_SYNC_STATE.CF_IN_SYNC_STATE_NOT_IN_SYNC, CF_SET_IN_SYNC_FLAGS.CF_SET_IN_SYNC_FLAG_NONE).ThrowIfFailed();
                // Offset 0 with length -1 dehydrates to the end of the file, leaving it PARTIAL
                // and no longer IN_SYNC.
                CfDehydratePlaceholder(handle, 0, -1, CF_DEHYDRATE_FLAGS.CF_DEHYDRATE_FLAG_NONE).ThrowIfFailed();
                Assert.Equal(CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_PLACEHOLDER | CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_PARTIAL, State(path));

                // Reverting is expected to fail while the placeholder is partial.
                Assert.True(CfRevertPlaceholder(handle, CF_REVERT_FLAGS.CF_REVERT_FLAG_NONE).Failed);
            }
            finally
            {
                // The store is keyed by full path; removing the entry keeps this temp file's state
                // from leaking into other tests.
                PlaceholderStore.TryRemove(Path.GetFullPath(path), out _);
                File.Delete(path);
            }
        }
    }
}
