namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// Handlers receive the engine that raised the error.
    /// </summary>
    public delegate void EngineErrorEventHandler(Engine sender, EngineErrorEventArgs e);
}
