namespace SuperBrowserShared.Model.Plugin
{
    // 脚本中心的配置键
    public static class ScriptCenter
    {
        /// <summary>
        /// This is a const, so callers hold a compiled-in copy of it.
        /// </summary>
        public const string SCRIPT_CENTER = "scriptCenter";
    }
}
