/*
 * Yields true for a non-empty string and false otherwise, one way only, for binding to a field's
 * visibility.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// Shows a message field only when it has text.
    /// </summary>
    public class FieldVisibility : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // as string turns any non-string into null, so a number gives false instead of
            // throwing; whitespace alone still counts as text.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
