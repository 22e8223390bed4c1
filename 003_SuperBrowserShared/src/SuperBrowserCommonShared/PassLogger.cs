using System;
using System.Text;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.LoggerManage;
using WinSuperBrowserShared.Util;

namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 行为日志：按类型、来源与操作记下一组文字（Writer/MessageKV），结束（Dispose）时写入程序日志
    /// </summary>
    public class PassLogger : IDisposable
    {
        public enum PassLogTypeEnum
        {
            Login,
            User
        }

        /// <summary>
        /// Dispose writes only when text or values hold something. Tag, type, source, data or
        /// operation alone write nothing.
        /// </summary>
        private readonly StringBuilder text = new StringBuilder();
        private readonly JObject values = new JObject();
        private string tag;
        private PassLogTypeEnum logType;
        private string sourceId;
        private JObject data;
        private SbCommonReq4Log.UserActionType? operation;

        /// <summary>
        /// This form leaves tag null and the type Login, the enum's first member.
        /// </summary>
        public PassLogger() { }

        public PassLogger(PassLogTypeEnum logType, string data = null, SbCommonReq4Log.UserActionType? userActionType = null)
        {
            this.logType = logType;
            // The tag defaults to the type's name, e.g. "Login". A later SetLogType does not
            // change it.
            tag = logType.ToString();
            sourceId = data;
            operation = userActionType;
        }

        public static PassLogger Logger()
        {
            return new PassLogger();
        }

        /// <summary>
        /// Builds one record through passLog and writes it.
        /// </summary>
        public void Create(Action<PassLogger> passLog)
        {
            // using disposes even if passLog throws, so a partial record is still written. The
            // text and values stay filled afterwards, so reusing the instance writes them again
            // unless Reset is called.
            using (this)
                passLog(this);
        }

        public PassLogger Reset()
        {
            // Clears only the text and values; tag, type, source, data and operation carry over.
            text.Clear();
            values.RemoveAll();
            return this;
        }

        public PassLogger SetTag(string tag)
        {
            this.tag = tag;
            return this;
        }

        public PassLogger SetLogType(PassLogTypeEnum logType)
        {
            this.logType = logType;
            return this;
        }

        public PassLogger SetSourceId(string sourceId, bool withCompany, string companyId)
        {
            // e.g. source "u1" and company "9" give "u1@9". When withCompany is false, companyId
            // is ignored.
            this.sourceId = withCompany ? sourceId + "@" + companyId : sourceId;
            return this;
        }

        public PassLogger SetData(JObject data)
        {
            this.data = data;
            return this;
        }

        public PassLogger SetLogOperation(SbCommonReq4Log.UserActionType operation)
        {
            this.operation = operation;
            return this;
        }

        public PassLogger MessageKV(string key, string value)
        {
            // Setting the same key again overwrites the earlier value.
            values[key] = value;
            return this;
        }

        public PassLogger Writer(string message)
        {
            text.AppendLine(message);
            return this;
        }

        public override string ToString()
        {
            return $"[{logType}] source={sourceId} operation={operation} data={data?.ToString(Newtonsoft.Json.Formatting.None)} {values.ToString(Newtonsoft.Json.Formatting.None)}\n{text}";
        }

        public void Dispose()
        {
            if (text.Length > 0 || values.HasValues)
                LogUtils.v(tag, ToString());
        }
    }
}
