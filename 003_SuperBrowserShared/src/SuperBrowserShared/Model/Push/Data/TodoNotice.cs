/*
 * Turns pushed to-do and reminder payloads into pop-ups shown by the main window's forced pop-up
 * window. handlePushEvent passes the payload and its popupType, defaulting to "1", to SendToUI,
 * which branches on the "type" field. "pop_Task" builds a TaskNoticeInfo, "ant_robotPush" builds
 * an AntRobotNoticeInfo from a nested content object, and any other type builds an
 * AntRemindNoticeInfo. Each branch hands its notice to a background thread that waits a random one
 * to nine seconds before showing it. OnLogin adds this instance as a push listener for its event
 * name and OnLogout removes it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace SuperBrowserShared.Model.Push.Data
{
    using Session;
    using SuperBrowserShared.Notice;
    using MessageType = NoticeShared.MessageType;

    public class TodoNotice : PushDataBase<TodoNotice>, IUserObserver
    {
        static readonly String TAG;
        static String url_type;

        private Dictionary<Tuple<int, int>, String> localRemind;
        private Dictionary<Tuple<int, int>, DateTime> remindTime;

        static TodoNotice()
        {
            url_type = "task";
            TAG = "[TodoNotice] ";
        }

        public TodoNotice() : base(PushModel.PUSH_TODO, true) { }

        /// <summary>
        /// A pushed reminder (type, id, title, content, taskid; popupType, "1" when absent).
        /// </summary>
        public override void handlePushEvent(JObject data)
        {
            SendToUI(data, (string)data["popupType"] ?? "1");
        }

        private static void SendToUI(object msg, string popupType = "1")
        {
            // With no pop-up window the payload is dropped, not queued for later.
            if (UI.MainWindow.ForcePopupWindow == null)
            {
                return;
            }
            JObject oNotice = (JObject)msg;
            //小黄条是否机器人判断
            string logType = oNotice["type"].ToString();
            if (logType.Equals("pop_Task"))
            {
                TaskNoticeInfo info = new TaskNoticeInfo();
                info.IsTaskNotice = true;
                // FullType joins the type, a fixed path and the task id, so type "pop_Task" with
                // taskid "42" ends in "...open42".
                info.FullType = logType + "https://portal.example/workbench/task/item/open" + oNotice["taskid"].ToString();
                info.MessageType = MessageType.MessageUnknown;
                info.Priority = NoticePriority.PriorityNomal;
                info.DisplayType = NoticeType.Toast;
                info.Id = oNotice["id"].ToString();
                info.Title = oNotice["title"].ToString();
                info.Content = oNotice["content"].ToString();
                info.Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // The link ends with the task id as its value parameter.
                info.OperateUrl = "https://portal.example/workbench/go?type=task&value=" + oNotice["taskid"].ToString();
                info.TaskId = oNotice["taskid"].ToString();
                info.PopupType = popupType;
                info.PopupCount = 0;
                info.PushType = "pop";

                Thread t = new Thread(() =>
                {
                    // Random.Next(1, 10) returns 1 to 9 inclusive, so the delay is 1000 to 9000
                    // ms; a new Random is created for each notice.
                    Thread.Sleep(new Random().Next(1, 10) * 1000);
                    UI.MainWindow.ForcePopupWindow.Impl_SendToUI(info);
                });
                // A background thread does not keep the process alive, so a notice still sleeping
                // at exit is never shown.
                t.IsBackground = true;
                t.Start();
            }
            else if (logType.Equals("ant_robotPush"))
            {
                // Here content is expected to be a nested object; if it is a plain string, the as
                // cast gives null and reading postContent throws.
                var content = oNotice["content"] as JObject;
                AntRobotNoticeInfo info = new AntRobotNoticeInfo();
                info.IsAntRobotNotice = true;
                info.Id = oNotice["id"].ToString();
                info.Title = oNotice["title"].ToString();
                info.OperateUrl = "https://portal.example/workbench/go?type=notice&value=" + oNotice["id"].ToString();
                info.Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                info.Content = content["postContent"].ToString();
                // AllowExtract is set only when the token's text equals "true"; only then are
                // titleId and remindId read, so they may be absent otherwise.
                info.AllowExtract = content["allowExtract"].ToString() == "true" ? true : false;
                if (info.AllowExtract == true)
                {
                    info.TitleId = content["titleId"].ToString();
                    info.RemindId = content["remindId"].ToString();
                }
                info.PopupType = popupType;
                info.PopupCount = 0;

                Thread t = new Thread(() =>
                {
                    Thread.Sleep(new Random().Next(1, 10) * 1000);
                    UI.MainWindow.ForcePopupWindow.Impl_SendToUI(info);
                });
                t.IsBackground = true;
                t.Start();
            }
            else
            {
                // Every type other than the two above lands here; unlike the task branch, which
                // sets "pop", PushType keeps the raw type string.
                AntRemindNoticeInfo info = new AntRemindNoticeInfo();
                info.IsAntRemindNotice = true;
                info.FullType = logType + "https://portal.example/workbench/task/item/open" + oNotice["taskid"].ToString();
                info.MessageType = MessageType.MessageUnknown;
                info.Priority = NoticePriority.PriorityNomal;
                info.DisplayType = NoticeType.Toast;
                info.Id = oNotice["id"].ToString();
                info.Title = oNotice["title"].ToString();
                info.Content = oNotice["content"].ToString();
                info.Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                info.OperateUrl = "https://portal.example/workbench/go?type=task&value=" + oNotice["taskid"].ToString();
                info.TaskId = oNotice["taskid"].ToString();
                info.PopupType = popupType;
                info.PopupCount = 0;
                info.PushType = logType;

                Thread t = new Thread(() =>
                {
                    Thread.Sleep(new Random().Next(1, 10) * 1000);
                    UI.MainWindow.ForcePopupWindow.Impl_SendToUI(info);
                });
                t.IsBackground = true;
                t.Start();
            }
        }

        private Dictionary<Tuple<int, int>, string> GetLocalRemind()
        {
            return null;
        }


        public void OnLogin(JObject result)
        {
            // Registers this instance under the event name from the base class so later pushes
            // reach handlePushEvent.
            PushModel.GetInstance().AddPushLisen(GetEventName(), this);
        }

        public void OnLogout(String userId, String type, String msg)
        {
            // Removes the same registration made in OnLogin, using the same event name.
            PushModel.GetInstance().RemovePushLisen(GetEventName(), this);
        }

        public void OnPreLogout(string userId, string info)
        {

        }
    }

}
