using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// 通知回执：告诉 COMM 服务器某条推送通知已送达（表单 POST 到 COMM 的 /notice/receipt）
    /// </summary>
    public class MyServerApi
    {
        public static MyServerApi Helper { get; } = new MyServerApi();

        public Task<string> FastReceiptAsync(string msgId, string userId)
        {
            // Runs on the thread pool; a network or HTTP error faults the returned task and is not
            // caught here.
            return Task.Run(() =>
            {
                // Form-encoded POST; the reply is read as UTF-8 whatever charset it declares.
                using (var client = new WebClient())
                    return Encoding.UTF8.GetString(client.UploadValues(Global.ServiceUrl(Config.ServerApiConfig.SERVICE_COMM) + "/notice/receipt",
                        new NameValueCollection { { "msg_id", msgId }, { "user_id", userId } }));
            });
        }
    }
}
