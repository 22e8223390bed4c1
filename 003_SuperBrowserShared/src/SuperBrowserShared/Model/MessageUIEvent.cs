using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public class MessageUIEvent
    {
        public string Title;
        public string Content;
        public NoticeShared.MessageType Type;
        public Notice.NoticeIcon Icon;
        public string BtnText;
        public Action OnClick;
        public int Time;

        public MessageUIEvent(string title, string content, NoticeShared.MessageType type, Notice.NoticeIcon icon, string btnText = null, Action onClick = null, int time = 0)
        {
            Title = title;
            Content = content;
            Type = type;
            Icon = icon;
            BtnText = btnText;
            OnClick = onClick;
            Time = time;
        }
    }
}
