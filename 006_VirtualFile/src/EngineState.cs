namespace VirtualFile
{
    public enum EngineState
    {
        /// <summary>
        /// Stopped is first, so it is the default value.
        /// </summary>
        Stopped,
        Starting,
        Running,
        Stopping
    }
}
