/*
 * Turns pushed notice payloads into toast notifications and read receipts. handlePushEvent chooses
 * between two paths. A payload with a popMsgIds array only gets a receipt sent for each id. Any
 * other payload becomes a NoticeInfo: its HTML content is stripped of tags, and its numeric
 * message_type and string type are mapped to enum values. That notice is then shown at most once
 * per id, tracked in popMsgList, which is guarded by a lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SuperBrowserShared.Model.Push.Data
{
    using Newtonsoft.Json.Linq;
    using Session;
    using System.Collections.Concurrent;
    using SuperBrowserShared.Notice;
    using MessageType = NoticeShared.MessageType;
    using Network;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    public class NomalNotice : PushDataBase<NomalNotice>
    {
        static readonly String TAG;
        static String url_type;

        private Dictionary<Tuple<int, int>, String> localRemind;
        private Dictionary<Tuple<int, int>, DateTime> remindTime;
        private List<String> popMsgList;

        static NomalNotice()
        {
            url_type = "people";
            TAG = "[NomalNotice] ";
        }

        public NomalNotice() : base(PushModel.PUSH_NOTICE, true)
        {
            // Starts empty for each instance and is only ever added to, so it holds every notice
            // id already shown by this instance.
            popMsgList = new List<String>();
        }

        /// <summary>
        /// A pushed notice (id, title, content as HTML, message_type, type, url), or only the ids of
        /// pop-up messages (popMsgIds) to confirm.
        /// </summary>
        public override void handlePushEvent(JObject data)
        {
            // The popMsgIds check runs first, so a payload carrying both ids and notice fields is
            // only confirmed, never shown.
            if (data["popMsgIds"] is JArray popMsgIds)
            {
                SendToUI(popMsgIds);
                return;
            }
            // A null content becomes "" before the regex runs, a missing date falls back to local
            // time, and a missing message_type becomes 0, which maps to MessageUnknown.
            SendToUI(new NoticeInfo
            {
                Id = (string)data["id"],
                Title = (string)data["title"],
                Content = ConvertHTML2TextRegex((string)data["content"] ?? ""),
                Date = (string)data["date"] ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                OperateUrl = (string)data["url"],
                MessageType = ConvertMssageType((int?)data["message_type"] ?? 0),
                Icon = ConvertMssageIcon((string)data["type"])
            });
        }

        public void SendToUI(NoticeInfo info)
        {
            ERR("NomalNotice widge info:{0} ", info);
            // 同一个消息不重复显示
            lock(this)
            {
                // Contains and Add sit under one lock so two threads with the same id cannot both
                // pass; a null Id is stored too and suppresses later notices whose Id is also
                // null.
                if (popMsgList.Contains(info.Id))
                {
                    return;
                }
                popMsgList.Add(info.Id);
            }

            // The receipt is sent only on the first sighting of an id, before the toast is shown.
            MyServerApi.Helper.FastReceiptAsync(info.Id, UserManager.GetUserId());

            UI.Notification.ShowToastNotification(info);
        }

        public void SendToUI(JArray popMsgIds)
        {
            foreach (var item in popMsgIds)
            {
                // Each id is cast to string and confirmed; these ids are not checked against or
                // added to popMsgList.
                MyServerApi.Helper.FastReceiptAsync((string)item, UserManager.GetUserId());
            }
        }

        public static String ConvertHTML2TextRegex(String html)
        {
            // Removes anything from "<" to the next ">", so "<p>Hi <b>you</b></p>" becomes "Hi
            // you"; entities such as &amp; stay as they are.
            return Regex.Replace(html, @"<[^>]+>", "");
        }

        private String ParseContent(String data)
        {
            // XElement.Parse throws XmlException when the text is not well-formed XML with a
            // single root element.
            var element = XElement.Parse(data);

            var sb = new StringBuilder();

            ParseContent(sb, element);

            return sb.ToString();
        }

        private void ParseContent(StringBuilder sb, XElement element)
        {
            // Value joins the text of all descendants, so <a><b>x</b></a> appends "x" once and
            // stops; the child loop runs only when that joined text is empty or whitespace.
            if (!String.IsNullOrWhiteSpace(element.Value))
            {
                sb.AppendLine(element.Value);
                return;
            }

            foreach (var item in element.Nodes())
            {
                if(item.NodeType == System.Xml.XmlNodeType.Text)
                    sb.AppendLine(item.ToString());
                else if(item.NodeType == System.Xml.XmlNodeType.Element)
                    ParseContent(sb, (XElement)item);
            }
        }
        
        public MessageType ConvertMssageType(int messageType)
        {
            // Only 1, 4 and 8 are recognised; every other value, including the default 0, gives
            // MessageUnknown.
            if (messageType == 1)
            {
                return MessageType.MessageOfficalNotice;

            }
            else if (messageType == 4)
            {
                return MessageType.MessageOpenAPIMessage;
            }
            else if (messageType == 8)
            {
                return MessageType.MessagePersonalNomalNotice;
            }

            return MessageType.MessageUnknown;
        }

        public NoticeIcon ConvertMssageIcon(string messageType)
        {
            // The literal is on the left so a null type compares false; null and unrecognised
            // types both end with the official icon.
            if ("notice".Equals(messageType))
            {
                return NoticeIcon.NoticeOfficialIcon;

            }
            else if ("message".Equals(messageType))
            {
                return NoticeIcon.NoticeMessageIcon;
            }
            else if ("task_notice".Equals(messageType))
            {
                return NoticeIcon.NoticeTaskIcon;
            }

            return NoticeIcon.NoticeOfficialIcon;
        }
    }
}
