using System;

namespace NoticeShared
{
    #region
    /// <summary>
    /// Numeric values are fixed explicitly, so keep them stable if stored or exchanged.
    /// </summary>
    public enum MessageType
    {
        NoMessage = 0,    //無
        Promotion = 1,    //促銷
        Action = 2,       //活動
        Todo = 3,         //代辦
    };

    public enum NoticeIcon
    {
        Success = 0,       //完成
        Error = 1,          //錯誤
        Warning = 2,        //警告
        Cue = 3,            //事件
        Proposal = 4       //建議
    };
    #endregion
}
