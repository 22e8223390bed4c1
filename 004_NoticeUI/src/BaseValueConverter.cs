/*
 * Base for value converters that can be written directly as markup extensions in XAML bindings.
 * Each subclass passes itself as T and supplies Convert and ConvertBack.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace NoticeUI {
    public abstract class BaseValueConverter<T>
        : MarkupExtension, IValueConverter
        where T : class, new() {

        /// <summary>
        /// Static per closed generic type, so each subclass keeps its own single shared instance.
        /// </summary>
        private static T Converter = null;

        public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        public abstract object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        public override object ProvideValue(IServiceProvider serviceProvider) {
            // Creates the instance on first use and returns that same object for every later XAML
            // reference, so work done in a converter's constructor or field initializers runs
            // once.
            return Converter ?? (Converter = new T());
        }
    }
}
