/*
 * Supplies WPF image sources for the five notice icon kinds from the shared library. Each
 * converter instance turns each icon's bitmap into a BitmapSource when it is constructed. Convert
 * then picks one by the runtime type of the bound value. Because the base class hands XAML one
 * cached instance, the bitmaps are converted once rather than per binding.
 */
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using NoticeShared;

namespace NoticeUI {

    public class IconToImageSourceConverter : BaseValueConverter<IconToImageSourceConverter> {

        /// <summary>
        /// Each field goes from the icon's bitmap to a GDI bitmap handle and then to a WPF
        /// BitmapSource, with no palette, the whole image as the source rectangle and default
        /// sizing options.
        /// </summary>
        readonly BitmapSource SuccessIconSource = Imaging.CreateBitmapSourceFromHBitmap(NoticeShared.Icon.Success.UIIcon.Bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        readonly BitmapSource ErrorIconSource = Imaging.CreateBitmapSourceFromHBitmap(NoticeShared.Icon.Error.UIIcon.Bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        readonly BitmapSource WarningIconSource = Imaging.CreateBitmapSourceFromHBitmap(NoticeShared.Icon.Warning.UIIcon.Bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        readonly BitmapSource CueIconSource = Imaging.CreateBitmapSourceFromHBitmap(NoticeShared.Icon.Cue.UIIcon.Bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        readonly BitmapSource ProposalIconSource = Imaging.CreateBitmapSourceFromHBitmap(NoticeShared.Icon.Proposal.UIIcon.Bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

        /// <summary>
        /// Type patterns are tested top to bottom and the first match wins; a value of any other
        /// type, or null, returns null.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            switch (value) {
                case Icon.Success icn:
                    return SuccessIconSource;
                case Icon.Error icn:
                    return ErrorIconSource;
                case Icon.Warning icn:
                    return WarningIconSource;
                case Icon.Cue icn:
                    return CueIconSource;
                case Icon.Proposal icn:
                    return ProposalIconSource;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the bound value unchanged rather than mapping an image back to an icon.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { return value; }
    }
}
