using NoticeShared.NamedPipe;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NoticeShared
{
	public class NoticeInfo
	{
		public NoticeIcon NoticeIcon { get; set; }
		public string Title { get; set; }
		public string Content { get; set; }
		public string ImgPath { get; set; }
		public MessageType NoticeType { get; set; }
		public string PrimaryCallback { get; set; }
		public string PrimaryText { get; set; }
		public string PrimaryColor { get; set; }
		public string SecondaryCallback { get; set; }
		public string SecondaryText { get; set; }
		public string SecondaryColor { get; set; }

		public int Level { get; set; }

		public int Type { get; set; }
		public int ClearType { get; set; }
		public string Action { get; set; }
		public string MessageId { get; set; }

		public string ShowTitle { get; set; }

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

			return JsonConvert.SerializeObject(msgData);
		}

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
			if (x.Action == y.Action &&
				x.Content == y.Content && 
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

		public int GetHashCode(NoticeInfo obj)
		{
			if (obj == null) return 0;
			return (obj.Action ?? string.Empty).GetHashCode() ^
				(obj.MessageId ?? string.Empty).GetHashCode() ^
				(obj.Title ?? string.Empty).GetHashCode();
		}
	}
}
