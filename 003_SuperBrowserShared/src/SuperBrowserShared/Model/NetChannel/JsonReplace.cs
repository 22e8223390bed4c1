namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// A JSON template, or one key and the value to put there.
    /// </summary>
    public class JsonReplace
    {
        public string Key { get; }
        public object Value { get; }

        public JsonReplace(string template)
        {
            Key = template;
        }

        public JsonReplace(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
