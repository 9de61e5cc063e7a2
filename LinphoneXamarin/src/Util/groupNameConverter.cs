using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// The name in a call-log row, cut to MAX_LENGTH characters with "..." so the call count
    /// beside it stays on the line.
    /// </summary>
    public class groupNameConverter : IValueConverter, IMarkupExtension
    {
        private const int MAX_LENGTH = 18;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name = (value as string ?? "").Trim();
            return name.Length > MAX_LENGTH ? name.Substring(0, MAX_LENGTH) + "..." : name;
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
