/*
 * Maps a bound value to visibility. Null collapses the element so it takes no layout space, and
 * any non-null value, even an empty string, makes it visible; ConvertBack returns null.
 */
using System;
using System.Windows;

namespace NoticeUI {
    public class ContentToVisiblityConverter : BaseValueConverter<ContentToVisiblityConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return value is null ? Visibility.Collapsed : Visibility.Visible;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { return null; }
    }
}
