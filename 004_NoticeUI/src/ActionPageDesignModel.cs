/*
 * Supplies design-time sample data for the action page by passing the base view model a NoticeInfo
 * filled with fixed text, no icon and one foreground action with an empty data dictionary, along
 * with a default PNG resource name.
 */
using NoticeShared;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NoticeUI
{
    public class ActionPageDesignModel : ActionPageViewModel
    {
		public static ActionPageDesignModel Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                // Instance returns null, so bindings that use it get no design data from this
                // getter.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public ActionPageDesignModel()
            : base(new NoticeInfo()
            {
                addTime = "15:30",
                occurenceTime = "15:30",
                appName = "App Name",
                iconRes = null,
                noticeTitle = "Notice Title",
                noticeText = "Notice Text",
                actionList = new List<NoticeAction>()
                {
                    new NoticeAction()
                    {
                        actionButtonName = "Action Button Name",
                        actionType = NoticeShared.ActionType.Foreground,
                        data = new Dictionary<string, object>()
                    }
                }
            }, "NoticeUI.Resource.Default.png")
        {
        }
    }
}
