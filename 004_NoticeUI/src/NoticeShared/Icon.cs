namespace NoticeShared
{
    /// <summary>
    /// 通知圖示；每一種有自己的 UIIcon
    /// </summary>
    public abstract class Icon
    {
        /// <summary>
        /// Each icon type has its own UIIcon, created once per type and shared by every use.
        /// </summary>
        public class Success : Icon { public static UIIcon UIIcon { get; } = new UIIcon(); }
        public class Error : Icon { public static UIIcon UIIcon { get; } = new UIIcon(); }
        public class Warning : Icon { public static UIIcon UIIcon { get; } = new UIIcon(); }
        public class Cue : Icon { public static UIIcon UIIcon { get; } = new UIIcon(); }
        public class Proposal : Icon { public static UIIcon UIIcon { get; } = new UIIcon(); }
    }
}
