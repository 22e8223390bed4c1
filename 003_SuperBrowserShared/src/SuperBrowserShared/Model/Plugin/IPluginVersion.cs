namespace SuperBrowserShared.Model.Plugin
{
    // 一个已解压的插件版本
    public interface IPluginVersion
    {
        string name { get; set; }
        string pluginFile { get; set; }
        string pluginUrl { get; set; }
        string installPath { get; set; }
    }
}
