/*
 * Turns a bound Color into a brush with the shared ToBrush extension. Anything else, including
 * null, yields null, and ConvertBack returns null.
 */
using System;
using System.Windows.Media;
using NoticeShared;

namespace NoticeUI {
    public class ColorToBrushConverter : BaseValueConverter<ColorToBrushConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            switch (value) {
                case Color color:
                    return color.ToBrush();
                default:
                    return null;
            }
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }

    }
}
