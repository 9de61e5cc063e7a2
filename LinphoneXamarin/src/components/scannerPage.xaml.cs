/*
 * Shows a barcode scanner that turns the first decoded code passing validation into saved login
 * credentials, then closes itself. Each result is handled on the main thread, where it is either
 * stored through the login service with scanning stopped, or rejected with an alert while scanning
 * goes on.
 */
using System;
using LinphoneXamarin.EsfUtil;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace LinphoneXamarin.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class scannerPage : ContentPage
    {
        public scannerPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public void onBackClicked(object sender, EventArgs e)
        {
            // Returns to the previous page without animation, since the constructor hides the
            // navigation bar and its back arrow.
            Navigation.PopAsync(false);
        }


        public void scanView_OnScanResult(Result result)
        {
            // Every decoded code is posted here; once a valid one has stopped the scanning, the
            // repeats of it that were already posted do nothing.
            Device.BeginInvokeOnMainThread(async () => {
                if (!scanView.IsScanning)
                    return;
                var loginService = LoginService.Instance;
                try
                {
                    AppLinkHelper appLinkHelper = new AppLinkHelper();
                    var loginInfo = appLinkHelper.onScan(result.Text);
                    if (appLinkHelper.isValid(loginInfo))
                    {
                        // Stopping scanning first makes the guard above drop any results still
                        // queued, so the credentials are saved and the page is popped only once.
                        scanView.IsScanning = false;
                        loginService.autoRegister = true;
                        loginService.saveTr87Cardential(loginInfo);
                        Navigation.PopAsync(false);
                        return;
                    }
                    else
                        DisplayAlert("", "The barcode is not valid!", "OK");

                }
                catch (Exception)
                {
                    // A parse failure in onScan gets the same alert as an invalid result, and
                    // scanning stays on so another code can be tried.
                    DisplayAlert("", "The barcode is not valid!", "OK");
                }
                
                });
        }
    }
}
