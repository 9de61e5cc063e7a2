/*
 * Maps a FeatureButtonStatus to a border colour for XAML: white while the button is Idle,
 * transparent for any other status.
 */
using System;
using System.Globalization;
using LinphoneXamarin.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    public class FeatureButtonStatusBorderColorConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast requires a boxed FeatureButtonStatus; a null value throws here.
            var status = (FeatureButtonStatus)value;
            switch (status)
            {
                case FeatureButtonStatus.Idle:
                    return Color.White;
                // Every non-Idle status gets a transparent border, so the button keeps its size
                // without a visible outline.
                default:
                    return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension without a
        /// resource entry.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
