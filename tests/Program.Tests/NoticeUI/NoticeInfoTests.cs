using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoticeShared;
using Xunit;

namespace Program.Tests.NoticeUI
{
    public class NoticeInfoTests
    {
        // The popup's queue drops a notice equal by Title, Body and Source, whatever else differs.
        [Fact]
        public void NoticeInfoEquals_ComparesTitleBodyAndSource()
        {
            var a = new NoticeInfo { Title = "t", Body = "b", Source = "s", MessageId = "1", Type = MessageType.Critical };
            Assert.True(a.NoticeInfoEquals(new NoticeInfo { Title = "t", Body = "b", Source = "s", MessageId = "2" }));
            Assert.False(a.NoticeInfoEquals(new NoticeInfo { Title = "t", Body = "other", Source = "s" }));
        }

        // Content is an object now: two notices read apart with the same text are still equal.
        [Fact]
        public void Comparer_ComparesContentByValue()
        {
            const string json = "{\"Title\":\"t\",\"Content\":\"same\"}";
            var x = JsonConvert.DeserializeObject<NoticeInfo>(json);
            var y = JsonConvert.DeserializeObject<NoticeInfo>(json);
            Assert.True(new NoticeInfoComparer().Equals(x, y));
            Assert.IsType<JObject>(JsonConvert.DeserializeObject<NoticeInfo>("{\"Content\":{\"Line1\":\"a\"}}").Content);
        }
    }
}
