/*
 * Formats an integer count for display: a count of one shows nothing, and any other count is
 * wrapped in parentheses.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    public class CallLogCounterConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast requires a boxed int; a null or other type throws here.
            var count = (int)value;
            // For example, 3 becomes "(3)" and 0 becomes "(0)".
            if (count == 1)
                return string.Empty;
            else
                return $"({count})";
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
