/*
 * Declares a Xamarin.Forms view whose only state is a bindable Camera choice, front or rear, with
 * Rear as the default.
 */
using Xamarin.Forms;

namespace LinphoneXamarin.components.userControllers
{
    public class CameraPreview : View
    {
        /// <summary>
        /// A bindable property, so Camera can be set from XAML or a binding; the wrapper below just
        /// reads and writes it.
        /// </summary>
        public static readonly BindableProperty CameraProperty = BindableProperty.Create(
            propertyName: "Camera",
            returnType: typeof(CameraOptions),
            declaringType: typeof(CameraPreview),
            defaultValue: CameraOptions.Rear);

        public CameraOptions Camera
        {
            get => (CameraOptions)GetValue(CameraProperty);
            set => SetValue(CameraProperty, value);
        }


        public enum CameraOptions
        {
            Rear,
            Front
        }
    }
}
