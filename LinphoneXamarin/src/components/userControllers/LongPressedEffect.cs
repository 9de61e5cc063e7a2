using System.Windows.Input;
using Xamarin.Forms;

namespace LinphoneXamarin.components.userControllers
{
    /// <summary>
    /// Long press on a view: the view's attached Command runs. The phone's platform part raises it
    /// through Invoke.
    /// </summary>
    public class LongPressedEffect : RoutingEffect
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

        public LongPressedEffect() : base("LinphoneXamarin.LongPressedEffect")
        {
        }

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// A long press on the element: runs the Command of the element or of its nearest parent
        /// that has one, as a press on a child lands on the view holding the effect. False when
        /// none has.
        /// </summary>
        public static bool Invoke(Element element)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                ICommand command = GetCommand(e);
                if (command != null)
                {
                    if (command.CanExecute(null))
                        command.Execute(null);
                    return true;
                }
            }
            return false;
        }
    }
}
