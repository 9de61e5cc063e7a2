using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// A media message shows its file's name without the PBX's folders; a name longer than 20
    /// characters keeps its first 17 and gains "...", e.g. "media/quarterly_report_2024.pdf"
    /// shows "quarterly_report_...".
    /// </summary>
    public class TrimmedMessageMediaNameConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name = value as string;
            if (string.IsNullOrEmpty(name))
                return "";
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            return name.Length > 20 ? name.Substring(0, 17) + "..." : name;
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
