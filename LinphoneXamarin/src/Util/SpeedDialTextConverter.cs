using System;
using System.Globalization;
using System.Text.RegularExpressions;
using LinphoneXamarin.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// The text a speed-dial type shows in the editor's pickers and in labels made from the type,
    /// e.g. Speedial gives "Speed Dial", Acc_GroupLog "Group Log" and Force_Schedule "Force Schedule".
    /// </summary>
    public class SpeedDialTextConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((SpeedDialType)value)
            {
                case SpeedDialType.Speedial: return "Speed Dial";
                case SpeedDialType.VM: return "Voice Mail";
                case SpeedDialType.Rod: return "Record On Demand";
                case SpeedDialType.Url: return "Collaboration";
                case SpeedDialType.Acc: return "Contact Center";
                case SpeedDialType.PageQ: return "Page Queue";
                case SpeedDialType.GroupPickup: return "Group Pickup";
                case SpeedDialType.RecordinPauseResume: return "Recording Pause/Resume";
                default: return Regex.Replace(value.ToString().Replace("Acc_", ""), "_|(?<=[a-z])(?=[A-Z])", " ");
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
