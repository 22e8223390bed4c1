/*
 * Picks singular or plural wording for a count. The parameter text is used unchanged when the
 * count is 1; for any other count, 0 included, every " is " in it becomes " are ".
 */
using System;

namespace NoticeUI {
    public class CountToContentConverter : BaseValueConverter<CountToContentConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Expects a boxed int value and a non-null parameter, since both the cast and ToString
            // rely on them.
            return (int)value == 1 ? parameter.ToString()
                : parameter.ToString().Replace(" is ", " are ");
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { return null; }
    }
}
