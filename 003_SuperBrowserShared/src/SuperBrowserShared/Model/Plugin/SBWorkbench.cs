namespace SuperBrowserShared.Model.Plugin
{
    // 工作台插件 id 前缀
    public static class SBWorkbench
    {
        /// <summary>
        /// The prefix ends in an underscore, so an id is this prefix followed directly by its own
        /// part.
        /// </summary>
        public const string WORKBENCH = "sbs_workbench_";
    }
}
