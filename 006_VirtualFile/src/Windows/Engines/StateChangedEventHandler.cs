namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// Handlers receive the engine whose state changed.
    /// </summary>
    public delegate void StateChangedEventHandler(Engine sender, Engine.StateChangeEventArgs e);
}
