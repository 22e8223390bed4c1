namespace FenviDex
{
    //升级程序的固定文本（取值见 LangHelper）
    public enum Res
    {
        //升级模式参数前缀（3个字符）
        updateModeStart,
        //交换文件夹时旧文件夹的后缀
        suffix,
        //升级窗口的管道名
        pipeName,
    }
}
