/*
 * Picks the text colour for a call-log name from its CallDirection and the current OS theme.
 * Missed calls get one of two fixed colours, and every other direction gets another pair, so each
 * result depends on both inputs.
 */
using System;
using System.Globalization;
using LinphoneXamarin.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    public class CallLogDisplayNameColorConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var callDirectionValue = (CallDirection)value;
            // Only Missed is singled out; OutGoingMissed and all other directions fall to the
            // default colours.
            switch (callDirectionValue)
            {
                case CallDirection.Missed:
                    // The theme is read on every conversion, so a theme change shows only when the
                    // binding runs again.
                    if (Application.Current.RequestedTheme == OSAppTheme.Dark)
                        return Color.FromHex("#FF4C4C");
                    else
                        return Color.FromHex("#D40000");
                default:
                    if (Application.Current.RequestedTheme == OSAppTheme.Dark)
                        return Color.White;
                    else
                        return Color.FromHex("#102347");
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
