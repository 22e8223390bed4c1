/*
 * Plain mutable data holder for one message: action, message id, callback, title and message type,
 * each a get/set property over a private field with no checks, so any value, null included, is
 * stored as given.
 */
using System;

namespace WinSuperBrowserShared
{
	public class MessageDataModel
	{
		private string action;
		private string messageId;
		private string callback;
		private string title;
		/// <summary>
		/// New instances report Information until MessageType is set.
		/// </summary>
		private NoticeShared.MessageType messageType = NoticeShared.MessageType.Information;

		public string Action
		{
			get
			{
				return action;
			}

			set
			{
				action = value;
			}
		}

		public string MessageId
		{
			get
			{
				return messageId;
			}

			set
			{
				messageId = value;
			}
		}

		public string Callback
		{
			get
			{
				return callback;
			}

			set
			{
				callback = value;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}

			set
			{
				title = value;
			}
		}

		public NoticeShared.MessageType MessageType
		{
			get
			{
				return messageType;
			}

			set
			{
				messageType = value;
			}
		}
	}
}
