/*
 * Converts a bound string into a brush by handing it as is to the shared ToBrush extension.
 * Non-string values and null give null, and ConvertBack returns null.
 */
using System;
using NoticeShared;

namespace NoticeUI {
    public class StringToBrushConverter : BaseValueConverter<StringToBrushConverter> {

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            switch (value) {
                case string hex:
                    return hex.ToBrush();
                default:
                    return null;
            }
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
