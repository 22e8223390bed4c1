namespace SuperBrowserShared.Model.Plugin
{
    // 内置插件包名（BuiltinPluginModel 的 case 标签，须为常量）
    public static class SBTodo
    {
        public const string PLUGIN_ZIP_NAME = "SBTodo.zip";
    }
}
