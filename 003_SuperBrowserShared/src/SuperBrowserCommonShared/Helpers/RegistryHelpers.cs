/*
 * Holds a startup registry check that does nothing.
 */
namespace SuperBrowserCommonShared.Helpers
{
    public static class RegistryHelpers
    {
        // 注册表项的启动检查：这里没有注册表要写的项
        public static void awb()
        {
        }
    }
}
