namespace SuperBrowserShared.Notice
{
    public enum MessageType
    {
        MessageUnknown,
        MessageOfficalNotice,
        MessageOpenAPIMessage,
        MessagePersonalNomalNotice
    }
}
