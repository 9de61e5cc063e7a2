/*
 * Binding converter that passes a ChatType to MyEnumHelper's shared instance and returns the icon
 * it picks; ProvideValue returns the converter itself so XAML can use it inline.
 */
using System;
using System.Globalization;
using LinphoneXamarin.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// A chat type's icon, as the chat list shows it.
    /// </summary>
    public class ChatTypeIconConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a ChatType makes the cast throw.
            return MyEnumHelper.Instance.getIconFromChatType((ChatType)value);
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
