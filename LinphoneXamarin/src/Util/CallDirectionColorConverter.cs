using System;
using System.Globalization;
using LinphoneXamarin.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// Colour of the direction arrow of a call: red when it was not answered, green when it came
    /// in, blue when it went out.
    /// </summary>
    public class CallDirectionColorConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((CallDirection)value)
            {
                case CallDirection.Missed:
                case CallDirection.OutGoingMissed:
                    return Color.FromHex("#D40000");
                case CallDirection.Incoming:
                    return Color.FromHex("#2E9E44");
                default:
                    return Color.FromHex("#0091D3");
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
