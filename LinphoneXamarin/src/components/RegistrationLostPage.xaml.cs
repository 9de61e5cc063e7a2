/*
 * Backs a XAML page, compiled at build time, that derives from GradientView.
 */
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegistrationLostPage : global::LinphoneXamarin.styles.GradientView
	{
		public RegistrationLostPage()
		{
			// Builds the controls declared in XAML; this must run before they are used.
			InitializeComponent();
		}
	}
}
