/*
 * Holds one notification, which is serialized to JSON and sent over the pipe, with fields for
 * several kinds of display. NoticeType mirrors the nullable Type. GetPrimaryCallback and
 * GetSecondaryCallback package the matching callback into a MessageDataModel JSON string.
 * NoticeInfoComparer defines equality over the main content and button fields.
 */
using NoticeShared.NamedPipe;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NoticeShared
{
	public class NoticeInfo
	{
		public NoticeIcon NoticeIcon { get; set; }
		public string Title { get; set; }
		/// <summary>
		/// 卡片内容：JSON 对象（各卡片按自己的字段解析），也可以是文本
		/// </summary>
		public object Content { get; set; }
		public string ImgPath { get; set; }
		/// <summary>
		/// 与 Type 是同一个值（管道上只传 Type）
		/// </summary>
		[JsonIgnore]
		public MessageType NoticeType { get => Type ?? MessageType.NoMessage; set => Type = value; }
		public string PrimaryCallback { get; set; }
		public string PrimaryText { get; set; }
		public string PrimaryColor { get; set; }
		public string SecondaryCallback { get; set; }
		public string SecondaryText { get; set; }
		public string SecondaryColor { get; set; }

		public int Level { get; set; }

		/// <summary>
		/// 通知类型；没有给出时为 null（NoticeUI 按 Information 处理）
		/// </summary>
		public MessageType? Type { get; set; }
		public int ClearType { get; set; }
		public string Action { get; set; }
		public string MessageId { get; set; }

		public string ShowTitle { get; set; }

		#region NoticeUI 弹窗
		public string Body { get; set; }
		public string Source { get; set; }
		public DateTime Time { get; set; }
		public string TimeString { get; set; }
		public string Button1Name { get; set; }
		public string Button2Name { get; set; }
		/// <summary>
		/// IsShowNotification and CanClose default to true, and AnimationDurationSec to 0.3, when
		/// the JSON leaves them out.
		/// </summary>
		public bool IsShowNotification { get; set; } = true;
		public bool PlaySound { get; set; }
		public bool CanClose { get; set; } = true;
		public NoticeUIStartPosition NoticeUIPosision { get; set; }
		public float AnimationDurationSec { get; set; } = 0.3f;
		public int StatusBarDisplaySec { get; set; }
		/// <summary>
		/// 卡片按钮：文字 Label，回调 Value
		/// </summary>
		public NoticeCallback Callback { get; set; }

		public enum NoticeUIStartPosition
		{
			RightBottom,
			LeftBottom,
			RightTop,
			LeftTop,
		}

		// 用 Title/Body/Source 判段是不是一樣
		public bool NoticeInfoEquals(NoticeInfo info)
		{
			// info must not be null, since it is dereferenced directly.
			if (Title == info.Title && Body == info.Body && Source == info.Source)
				return true;
			else
				return false;
		}
		#endregion

		#region 多条通知窗口（MainWindowVersion）
		public string eventID { get; set; }
		public string pluginType { get; set; }
		public string CleanTitle { get; set; }
		public string callBack { get; set; }
		public NoticeButton primaryButton { get; set; }
		public NoticeButton cleanButton { get; set; }
		#endregion

		#region 设计时数据
		public string addTime { get; set; }
		public string occurenceTime { get; set; }
		public string appName { get; set; }
		public string iconRes { get; set; }
		public string noticeTitle { get; set; }
		public string noticeText { get; set; }
		public List<NoticeAction> actionList { get; set; }
		#endregion

		public string GetPrimaryCallback()
		{
			var msgData = new MessageDataModel
			{
				Action = Action,
				Callback = PrimaryCallback,
				MessageId = MessageId,
				Title = Title,
				MessageType = NoticeType,
			};

			// The type sent back is NoticeType, so a notice with no Type reports NoMessage.
			return JsonConvert.SerializeObject(msgData);
		}

		/// <summary>
		/// Same as GetPrimaryCallback, but carries SecondaryCallback.
		/// </summary>
		public string GetSecondaryCallback()
		{
			var msgData = new MessageDataModel
			{
				Action = Action,
				Callback = SecondaryCallback,
				MessageId = MessageId,
				MessageType = this.NoticeType,
				Title = this.Title,
			};

			return JsonConvert.SerializeObject(msgData);
		}
	}

	public class NoticeInfoComparer : IEqualityComparer<NoticeInfo>
	{
		public bool Equals(NoticeInfo x, NoticeInfo y)
		{
			// Content goes through static object.Equals, so two null contents match and otherwise
			// Content's own Equals decides; neither x nor y may be null.
			if (x.Action == y.Action &&
				Equals(x.Content, y.Content) && 
				x.MessageId == y.MessageId && 
				x.NoticeIcon == y.NoticeIcon && 
				x.NoticeType == y.NoticeType && 
				x.PrimaryCallback == y.PrimaryCallback && 
				x.PrimaryColor == y.PrimaryColor && 
				x.PrimaryText == y.PrimaryText && 
				x.SecondaryCallback == y.SecondaryCallback &&
				x.SecondaryColor == y.SecondaryColor &&
				x.SecondaryText == y.SecondaryText &&
				x.Title == y.Title)
				return true;
			else return false;
		}

		/// <summary>
		/// Hashes only Action, MessageId and Title, which Equals also compares, so equal notices
		/// always hash alike. Notices that differ only in, say, PrimaryText share a hash but are
		/// not equal.
		/// </summary>
		public int GetHashCode(NoticeInfo obj)
		{
			if (obj == null) return 0;
			return (obj.Action ?? string.Empty).GetHashCode() ^
				(obj.MessageId ?? string.Empty).GetHashCode() ^
				(obj.Title ?? string.Empty).GetHashCode();
		}
	}
}
