using System;
using System.Globalization;
using LinphoneXamarin.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// Font Awesome arrow of a call's direction; the cell turns it by -45 degrees, so calls that
    /// came in point down-left and calls that went out point up-right.
    /// </summary>
    public class CallDirectionConverter : IValueConverter, IMarkupExtension
    {
        private const string IN_ARROW = "\uf060";
        private const string OUT_ARROW = "\uf061";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((CallDirection)value)
            {
                case CallDirection.Missed:
                case CallDirection.Incoming:
                    return IN_ARROW;
                default:
                    return OUT_ARROW;
            }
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
