using System;
using System.IO;
using VirtualFile.Windows.Engines;

namespace Program.Tests.VirtualFile
{
    /// <summary>
    /// An engine serving the user folder User/ of a temp folder, driven through the Cloud Filter stand-in's
    /// driver as the kernel filter would; the engine and the folder go with the test.
    /// </summary>
    public abstract class EngineFixture<TEngine> : IDisposable where TEngine : Engine
    {
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "vf-engine-" + Guid.NewGuid().ToString("N"));
        protected readonly string user;
        protected TEngine engine;

        protected EngineFixture()
        {
            user = Path.Combine(dir, "User");
            Directory.CreateDirectory(user);
        }

        public virtual void Dispose()
        {
            engine.Dispose();
            Directory.Delete(dir, true);
        }
    }
}
