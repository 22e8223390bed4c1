using SuperBrowserShared.Global;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The timed debug mode: off until started, then on at the level it was started with.
    public class RunTimeDebugControlTests
    {
        [Fact]
        public void DebugModeIsOffUntilStartedThenOnAtItsLevel()
        {
            Assert.False(RunTimeDebugControl.IsDebug());
            Assert.Equal(0, RunTimeDebugControl.DebugLevel());
            RunTimeDebugControl.StartDebug(2);
            Assert.True(RunTimeDebugControl.IsDebug());
            Assert.Equal(2, RunTimeDebugControl.DebugLevel());
        }
    }
}
