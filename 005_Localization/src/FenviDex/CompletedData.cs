using Newtonsoft.Json;

namespace FenviDex
{
    //管道上一条完整的请求/应答：版本、授权串、消息、请求标识，JSON 对象
    public class CompletedData
    {
        public int Version { get; set; }

        public string OauthStr { get; set; }

        public string Message { get; set; }

        //请求标识，应答原样带回
        public string Id { get; set; }

        public CompletedData()
        {
        }

        //由收到的数据还原；数据还不完整时 IsValid() 为 false
        public CompletedData(string data)
        {
            try
            {
                // PopulateObject fills this instance. Fields missing from partial JSON keep their
                // defaults (Version 0, Message null).
                JsonConvert.PopulateObject(data, this);
            }
            catch (JsonException)
            {
                // Malformed data forces Version to 0, so IsValid is false even if some fields were
                // already set.
                Version = 0;
            }
        }

        public CompletedData(int version, string oauthStr, string message, string id)
        {
            Version = version;
            OauthStr = oauthStr;
            Message = message;
            Id = id;
        }

        public bool IsValid()
        {
            // Version must be positive and Message set. OauthStr and Id may be null.
            return Version > 0 && Message != null;
        }

        public string GetCompleteData()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
