/*
 * An interface with one member, through which an implementer receives a callback result as a
 * string.
 */
namespace NoticeUI
{
    /// <summary>
    /// 接收回調結果
    /// </summary>
    public interface ICallbackObserver
    {
        void OnCallback(string callback);
    }
}
