/*
 * Hides an element when a bound int count is 0 and shows it otherwise. Hidden, unlike Collapsed,
 * keeps the element's layout space reserved, and ConvertBack returns null.
 */
using System;
using System.Windows;

namespace NoticeUI {

    public class CountToVisiblityConverter : BaseValueConverter<CountToVisiblityConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return (int)value == 0 ? Visibility.Hidden : Visibility.Visible;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { return null; }
    }
}
