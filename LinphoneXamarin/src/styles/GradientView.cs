/*
 * A content page holding a start and an end color as properties.
 */
using Xamarin.Forms;

namespace LinphoneXamarin.styles
{
    public class GradientView : ContentPage
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
    }
}
