/*
 * Provides a static Do method that returns an empty string.
 */
namespace SuperBrowserShared.Global
{
    public class WebDriverTest
    {
        public static string Do()
        {
            return "";
        }
    }
}
