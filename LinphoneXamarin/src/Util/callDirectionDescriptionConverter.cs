/*
 * Maps a CallDirection to a localized label read from the application resources, using the
 * "outgoingCall", "missedCall" and "incomingCall" keys. Values with no matching case give an empty
 * string.
 */
using System;
using System.Globalization;
using LinphoneXamarin.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    public class callDirectionDescriptionConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((CallDirection)value)
            {
                // Both outgoing cases share one label, so a missed outgoing call reads as
                // outgoing, not missed.
                case CallDirection.OutGoing:
                case CallDirection.OutGoingMissed:
                    // Each key must exist in Application.Current.Resources and hold a string, or
                    // the lookup or cast fails.
                    return (string)Application.Current.Resources["outgoingCall"];
                case CallDirection.Missed:
                    return (string)Application.Current.Resources["missedCall"];
                case CallDirection.Incoming:
                    return (string)Application.Current.Resources["incomingCall"];
                default:
                    return "";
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
