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
        None = NoMessage, //無（NoticeUI 的叫法）
        Information = 4,  //一般通知
        Critical = 5,     //緊急通知，先顯示
        Single = 6,       //多條通知窗口：單條
        Multi = 7,        //多條通知窗口：多條
        Risk = 8,         //風險聲明
        Procedure = 9,    //流程
        MESSAGE_ALL = 10, //所有窗口都顯示（自動清理的提醒）
        Education = 10,   //教程
        Feedback = 11,    //反饋
        MessageUnknown = NoMessage,      //無（推送消息的叫法）
        MessageOfficalNotice = 12,       //推送：官方公告
        MessageOpenAPIMessage = 13,      //推送：Open API 消息
        MessagePersonalNomalNotice = 14, //推送：個人通知
    };

    public enum NoticeIcon
    {
        Success = 0,       //完成
        Error = 1,          //錯誤
        Warning = 2,        //警告
        Cue = 3,            //事件
        Proposal = 4,      //建議
        NTDEmail = 5       //NTD 交割郵件
    };
    #endregion
}
