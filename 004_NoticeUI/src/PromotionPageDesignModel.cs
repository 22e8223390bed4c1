/*
 * Supplies design-time data for the promotion page, taking the time, app name and title from
 * localized resources and leaving the icon and text null, along with a default PNG resource name.
 */
using NoticeShared;
using System.Runtime.CompilerServices;

namespace NoticeUI
{
    public class PromotionPageDesignModel : PromotionPageViewModel
    {
		public static PromotionPageDesignModel Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
				// The getter returns null instead of an instance.
				return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public PromotionPageDesignModel()
            : base(new NoticeInfo()
            {
                addTime = NoticeUI.Properties.Resources.DefaultTime,
                occurenceTime = NoticeUI.Properties.Resources.DefaultTime,
                appName = NoticeUI.Properties.Resources.DefaultAppName,
                iconRes = null,
                noticeTitle = NoticeUI.Properties.Resources.DefaultTitle,
                noticeText = null,
            }, "NoticeUI.Resource.Default.png")
        {
        }
    }
}
