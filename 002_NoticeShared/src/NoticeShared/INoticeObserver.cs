/*
 * Callback contract: implementers receive a NoticeInfo through NewNotice.
 */
namespace NoticeShared
{
    public interface INoticeObserver
    {
        void NewNotice(NoticeInfo noticeInfo);
    }
}
