/*
 * Exposes one static method that accepts popup, mode and message identifiers and does nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model
{
    public class ToDoModel
    {
        public static void ZNGrowthTodoMessageTouch(string popupType, string modeType, string messageId)
        {
        }
    }
}
