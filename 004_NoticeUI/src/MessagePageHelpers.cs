/*
 * Translates between message types and the pages that display them, so callers can build a page
 * for a type and later read the type back from that page.
 */
using NoticeShared;

namespace NoticeUI {
    public static class MessagePageHelpers {

        public static BasePage ToBasePage(this MessageType type, object noticeInfo = null) {
            switch (true) {
                case bool _ when type == MessageType.Action:
                    return new ActionPage((ActionPageViewModel)noticeInfo);
                case bool _ when type == MessageType.Promotion:
                    return new PromotionPage((PromotionPageViewModel)noticeInfo);
                case bool _ when type == MessageType.Todo:
                    return new TodoPage((TodoPageViewModel)noticeInfo);
                default:
                    return new NoMessagePage();
            }
        }

        /// <summary>
        /// Inverse of ToBasePage: an ActionPage gives Action, for example, while NoMessagePage and
        /// any page type not listed give None.
        /// </summary>
        public static MessageType ToMessagePage(this BasePage page) {
            switch (true) {
                case bool _ when page is ActionPage:
                    return MessageType.Action;
                case bool _ when page is PromotionPage:
                    return MessageType.Promotion;
                case bool _ when page is TodoPage:
                    return MessageType.Todo;
                default:
                    return MessageType.None;
            }
        }
    }
}
