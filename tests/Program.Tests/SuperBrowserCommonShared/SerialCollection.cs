using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    /// <summary>
    /// Under Mono a process started while a WinForms thread sets up its window can crash the test
    /// host, so tests that start processes or windows run alone.
    /// </summary>
    [CollectionDefinition("SuperBrowserCommonShared serial", DisableParallelization = true)]
    public class SerialCollection
    {
    }
}
