using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace NoticeUI
{
    /// <summary>
    /// Static helpers that mix colours for the pop-up's brushes; they hold no state between calls.
    /// </summary>
    public class ColorBlendHelper
    {
        /// <summary>
        /// SolidColorBrush与color混色
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static SolidColorBrush SolidColorBrushBlend(Color color, SolidColorBrush solidColorBrush)
        {
            return null;
        }

        /// <summary>
        /// 从SolidColorBrush到color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static Color SolidColorBrush2Color(SolidColorBrush colorBrush)
        {
            return default(Color);
        }

        /// <summary>
        /// 两颜色之间的混色公式
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static Color ColorBlend(Color color1, Color color2)
        {
            return default(Color);
        }

        /// <summary>
        /// 单通道混色计算
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static double ColorRGBBlendCalculate(double alpha1, double alpha2, double color1, double color2)
        {
            // The alpha of each colour comes first, then the two values of the channel being
            // mixed.
            return 0;
        }

        /// <summary>
        /// 透明通道混色计算
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static double ColorAlphaBlendCalculate(double alpha1, double alpha2)
        {
            // Only the two alphas are needed to mix the transparency channel.
            return 0;
        }
    }
}
