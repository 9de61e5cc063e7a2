using System;
using System.Net.Http;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Xamarin.Forms;

namespace LinphoneXamarin.EsfUtil
{
    /// <summary>
    /// Reads TR87 login details: from a provisioning QR (onScan), or from the PBX's sign-up
    /// address for a name given by a sign-up link (onLinkPressed). The sign-up address is the
    /// setting PBX_HTTP_URL (for example http://127.0.0.1:5071).
    /// </summary>
    public class AppLinkHelper
    {
        private const string SIGN_UP_PATH = "/atouch-auto-register/";

        /// <summary>
        /// The QR text is the login details as LoginInfo JSON; other text throws.
        /// </summary>
        public LoginInfo onScan(string text)
        {
            return MyFileSystem.Instance.jsonToObj<LoginInfo>(text);
        }

        public bool isValid(LoginInfo loginInfo)
        {
            if (loginInfo == null || String.IsNullOrEmpty(loginInfo.userName) || String.IsNullOrEmpty(loginInfo.password)
                || loginInfo.sipAdresses == null || loginInfo.favoriteSipAdressIndex < 0
                || loginInfo.favoriteSipAdressIndex >= loginInfo.sipAdresses.Count)
                return false;
            foreach (SipAdress sip in loginInfo.sipAdresses)
            {
                if (sip == null || String.IsNullOrEmpty(sip.ip) || sip.port <= 0 || sip.port > 65535)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the TR87 login details of this name from the sign-up address and logs in with
        /// them as a scan does. Failures are logged and shown to the Login page.
        /// </summary>
        public async void onLinkPressed(string name)
        {
            LoginInfo loginInfo = null;
            try
            {
                string url = Environment.GetEnvironmentVariable("PBX_HTTP_URL") + SIGN_UP_PATH + Uri.EscapeDataString(name);
                addLog("onLinkPressed " + url);
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    loginInfo = onScan(await client.GetStringAsync(url));
                }
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                LoginService loginService = LoginService.Instance;
                if (isValid(loginInfo))
                    loginService.requestAutoLogin(loginInfo);
                else
                    loginService.loginRegistrationUiListener?.onLoginFailedAsync(LoginError.InvalidCardentials);
            });
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "AppLinkHelper");
        }
    }
}
