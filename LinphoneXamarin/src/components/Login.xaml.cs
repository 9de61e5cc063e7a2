using System;
using System.Threading.Tasks;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
    /// <summary>
    /// The first page without saved credentials. Its way in is the scanner: when scannerPage comes
    /// back with saved TR87 details (or a sign-up link provided them) the login starts by itself;
    /// the page shows its progress and errors, and on success leads to the main screen.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage, LoginRegistrationListener
    {
        public Login()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoginService.Instance.loginRegistrationUiListener = this;
            onAutoLoginRequest();
        }

        private void onScanClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new scannerPage(), false);
        }

        public void onAutoLoginRequest()
        {
            LoginService loginService = LoginService.Instance;
            if (!loginService.autoRegister)
                return;
            loginService.autoRegister = false;
            scanBtn.IsEnabled = false;
            loginService.register(RegisterCommands.StartAll);
        }

        public void onLoginLevelUp(int precent, MyRegistrationState registrationState)
        {
            progressBar.IsVisible = true;
            progressBar.Progress = precent / 100.0;
            statusLbl.Text = "Logging in... " + precent + "%";
        }

        public Task onLoginFailedAsync(LoginError loginError)
        {
            progressBar.IsVisible = false;
            statusLbl.Text = "Login failed: " + loginError;
            scanBtn.IsEnabled = true;
            return Task.CompletedTask;
        }

        public void onLoginSuccsses()
        {
            LoginService.Instance.loginRegistrationUiListener = null;
            ((App)Application.Current).goToRootPage();
        }
    }
}
