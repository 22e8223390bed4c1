/*
 * Carries a notice's chosen callback and its identifying fields; NoticeInfo serializes it to JSON.
 */
namespace NoticeShared.NamedPipe
{
	public class MessageDataModel
	{
		public string Action { get; set; }
		public string MessageId { get; set; }
		public string Callback { get; set; }
		public string Title { get; set; }
		public MessageType MessageType { get; set; }
	}
}
