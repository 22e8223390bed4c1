/*
 * Lays one colour over another with the standard "over" alpha formula. SolidColorBrushBlend first
 * folds the brush's Opacity into its alpha. ColorBlend then works out the combined alpha with
 * ColorAlphaBlendCalculate and each RGB channel with ColorRGBBlendCalculate, and rounds every
 * result back to a byte.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace NoticeUI
{
    public class ColorBlendHelper
    {
        /// <summary>
        /// SolidColorBrush与color混色
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static SolidColorBrush SolidColorBrushBlend(Color color, SolidColorBrush solidColorBrush)
        {
            // color 疊在畫刷的顏色上
            return new SolidColorBrush(ColorBlend(color, SolidColorBrush2Color(solidColorBrush)));
        }

        /// <summary>
        /// 从SolidColorBrush到color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static Color SolidColorBrush2Color(SolidColorBrush colorBrush)
        {
            // 畫刷的不透明度併入透明通道
            var color = colorBrush.Color;
            // For example, A 200 at Opacity 0.5 gives alpha 100.
            return Color.FromArgb((byte)Math.Round(color.A * colorBrush.Opacity), color.R, color.G, color.B);
        }

        /// <summary>
        /// 两颜色之间的混色公式
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static Color ColorBlend(Color color1, Color color2)
        {
            // color1 在上層；透明度換成 0..1 計算
            double alpha1 = color1.A / 255.0, alpha2 = color2.A / 255.0;
            return Color.FromArgb(
                (byte)Math.Round(ColorAlphaBlendCalculate(alpha1, alpha2) * 255),
                (byte)Math.Round(ColorRGBBlendCalculate(alpha1, alpha2, color1.R, color2.R)),
                (byte)Math.Round(ColorRGBBlendCalculate(alpha1, alpha2, color1.G, color2.G)),
                (byte)Math.Round(ColorRGBBlendCalculate(alpha1, alpha2, color1.B, color2.B)));
        }

        /// <summary>
        /// 单通道混色计算
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static double ColorRGBBlendCalculate(double alpha1, double alpha2, double color1, double color2)
        {
            // The alpha of each colour comes first (0..1, the first colour on top), then the two
            // values of the channel being mixed.
            var alpha = ColorAlphaBlendCalculate(alpha1, alpha2);
            // When both layers are fully transparent the alpha is 0, and returning 0 here avoids
            // dividing by zero.
            if (alpha == 0)
                return 0;
            // The weighted sum is divided by the combined alpha. For example, red 255 at alpha 0.5
            // over red 0 at alpha 1 gives 127.5 / 1, which the caller rounds to 128.
            return (color1 * alpha1 + color2 * alpha2 * (1 - alpha1)) / alpha;
        }

        /// <summary>
        /// 透明通道混色计算
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static double ColorAlphaBlendCalculate(double alpha1, double alpha2)
        {
            // For example, 0.5 over 0.5 gives 0.5 + 0.5 × 0.5 = 0.75, and an opaque top layer
            // always gives 1.
            return alpha1 + alpha2 * (1 - alpha1);
        }
    }
}
