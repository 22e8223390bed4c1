namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// Handlers receive the engine that raised the message.
    /// </summary>
    public delegate void EngineMessageEventHandler(Engine sender, EngineMessageEventArgs e);
}
