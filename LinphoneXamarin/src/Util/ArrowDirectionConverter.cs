/*
 * Turns the app-wide "FlowDirection" resource into an integer for XAML bindings, 180 for
 * right-to-left layouts and 0 otherwise, ignoring the bound value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    public class ArrowDirectionConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is never read; the cast assumes the "FlowDirection" resource holds a
            // FlowDirection, so it must be registered before the binding first evaluates.
            var flowDirection = (FlowDirection)Application.Current.Resources["FlowDirection"];
            if (flowDirection == FlowDirection.RightToLeft)
            {
                return 180;
            }
            else
            {
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
