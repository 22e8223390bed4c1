namespace SuperBrowserCommonShared.IPC
{
    /// <summary>
    /// IPC 信道的类型
    /// </summary>
    public enum IpcTypeEnum
    {
        CPData,
        NamedPipe,
    }
}
