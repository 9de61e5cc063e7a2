/*
 * Turns taps on four labels into actions on the link held in urlSpeedDial.Number: copy to the
 * clipboard, open the system share sheet, compose an email, or open it in a browser. Each tap
 * first passes its UrlAction to the bindable ActionsComponentTappedCommand, if one is bound and
 * can execute, and then runs the action locally. Opening first tries to swap the link for a join
 * URL from a server. Any failure along that path opens the original link instead. urlSpeedDial
 * must be set before any tap, and diagnostics go to the console and a debug file through addLog.
 */
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UrlActionsComponent : ContentView
    {
        Command command;
        public UrlActionsComponent()
        {
            InitializeComponent();

            // The labels come from the XAML loaded by InitializeComponent, so these recognizers
            // must be attached after it. Each one routes to actionTapped with a fixed UrlAction.
            TapGestureRecognizer copyTapGesture = new TapGestureRecognizer();
            copyTapGesture.Command = new Command(() => { OnCopyTapped(); });
            copyLbl.GestureRecognizers.Add(copyTapGesture);

            TapGestureRecognizer shareTapGesture = new TapGestureRecognizer();
            shareTapGesture.Command = new Command(() => { OnShareTapped(); });
            shareLbl.GestureRecognizers.Add(shareTapGesture);


            TapGestureRecognizer openTapGesture = new TapGestureRecognizer();
            openTapGesture.Command = new Command(() => { OnOpenTapped(); });
            openLbl.GestureRecognizers.Add(openTapGesture);

            TapGestureRecognizer mailTapGesture = new TapGestureRecognizer();
            mailTapGesture.Command = new Command(() => { actionTapped(UrlAction.MAIL); });
            mailLbl.GestureRecognizers.Add(mailTapGesture);
        }

        /// <summary>
        /// Number is read on every tap rather than once, so replacing this object after
        /// construction changes the link the next action uses.
        /// </summary>
        public SpeedDial urlSpeedDial { get; set; }

        /// <summary>
        /// Bindable so a parent can bind its own command in XAML; that command receives the
        /// UrlAction as its parameter.
        /// </summary>
        public static readonly BindableProperty ActionsComponentTappedCommandProperty =
        BindableProperty.Create("ActionsComponentTappedCommand", typeof(ICommand), typeof(UrlActionsComponent));


        public ICommand ActionsComponentTappedCommand
        {
            get { return (ICommand)GetValue(ActionsComponentTappedCommandProperty); }
            set { SetValue(ActionsComponentTappedCommandProperty, value); }
        }

        /// <summary>
        /// CanExecute is asked with null rather than val, so a command whose CanExecute depends on
        /// its parameter sees null here.
        /// </summary>
        public static void Execute(ICommand command, object val)
        {
            if (command == null)
            {
                // The command is null -- just return
                return;
            }
            if (command.CanExecute(null))
            {
                command.Execute(val);
            }
        }

        public void OnCopyTapped()
        {
            actionTapped(UrlAction.COPY);
        }
        public void OnShareTapped()
        {
            actionTapped(UrlAction.SHARE);

        }
        public void OnOpenTapped()
        {
            actionTapped(UrlAction.OPEN);
        }

        /// <summary>
        /// The bound command runs first. The local action then runs whether or not that command was
        /// bound or allowed to execute.
        /// </summary>
        void actionTapped(UrlAction urlAction)
        {
            Execute(ActionsComponentTappedCommand, urlAction);
            onUrlActionSelected(urlAction);

        }
        void onUrlActionSelected(UrlAction urlAction)
        {
            string link = urlSpeedDial.Number;
            switch (urlAction)
            {
                case UrlAction.COPY:
                    Xamarin.Essentials.Clipboard.SetTextAsync(link);
                    break;
                case UrlAction.MAIL:
                    sendMail("Fenleren Collaboration Ad-Hoc meeting is starting now", ContactService.Instance.myContact.displayName + " is inviting you to a scheduled Zoom meeting\n\nJoin Zoom Meeting\n " + link);
                    break;
                case UrlAction.OPEN:
                    getJoinUrl(link);
                    break;
                case UrlAction.SHARE:

                    ShareUri(link);
                    break;
            }
        }
        private async Task getJoinUrl(string url)
        {
            try
            {
                Analytics.TrackEvent("start collaboration");
                using HttpClient client = new HttpClient();
                // A request that takes longer than six seconds throws into the outer catch, which
                // opens the original link.
                client.Timeout = TimeSpan.FromSeconds(6);
                try
                {
                    // If loading the stored credential throws, no request is sent and the original
                    // link opens at once. A null password is sent as an empty header value.
                    string password = MyFileSystem.Instance.loadLoginCardential(CardentialState.TR87).password;
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", password ?? "");
                }
                catch (Exception ex)
                {
                    addLog("err: " + ex.ToString());
                    await Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
                    return;
                }
                string[] urlParts = url.Split("join/", StringSplitOptions.None);
                string newUrl = urlParts[0] + "join/";
                HttpContent content = new StringContent(urlParts[urlParts.Length - 1]);
                addLog("newUrl: " + newUrl);
                addLog("content: " + urlParts[urlParts.Length - 1]);
                using HttpResponseMessage response = await client.PostAsync(newUrl, content);
                
                String responseString = await response.Content.ReadAsStringAsync();
                addLog("response content is: " + responseString);
                // On success the response body itself must be an absolute URI. Otherwise the Uri
                // constructor throws and the outer catch opens the original link.
                if (response.IsSuccessStatusCode)
                {
                    await Browser.OpenAsync(new Uri(responseString), BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    await Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                // A timeout or a network failure opens the link itself, as a refused request does.
                addLog(ex.ToString());
                // If the link itself is not an absolute URI, this call throws out of the catch and
                // faults the returned task.
                await Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
            }
        }

        /// <summary>
        /// The link goes in the Uri field of a text share request, under a fixed title.
        /// </summary>
        public async Task ShareUri(string uri)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = uri,
                Title = "Fenleren Collaboration Ad-Hoc meeting is starting now"
            });
        }
        /// <summary>
        /// Each message goes to the console and to the debug file tagged with this class's name.
        /// </summary>
        void addLog(string message)
        {
            System.Console.WriteLine("dana556: " + message);
            MyFileSystem.Instance.writeDebug(message, nameof(UrlActionsComponent));
        }


        /// <summary>
        /// Builds a plain-text message from the caller's subject and body and hands it to the
        /// platform mail composer.
        /// </summary>
        void sendMail(string title, string body)
        {
            EmailMessage message = new EmailMessage();
            message.To = new System.Collections.Generic.List<string>();
            message.To.Add("");
            message.Subject = title;
            message.Body = body;
            message.BodyFormat = EmailBodyFormat.PlainText;
            Email.ComposeAsync(message);
        }
        /// <summary>
        /// Appends "?action=" plus the MD5 hex of the text after the last '/'; a link ending in '/'
        /// hashes an empty segment. Any exception, such as an invalid URI, is swallowed.
        /// </summary>
        async Task OpenBrowser(string url)
        {

            try
            {
                string[] arr = url.Split('/');
                string hash = MD5Hash(arr[arr.Length - 1]);
                string newUrl = url + "?action=" + hash;
                await Browser.OpenAsync(new System.Uri(newUrl), BrowserLaunchMode.SystemPreferred);
            }
            catch (System.Exception)
            {

            }
        }
        /// <summary>
        /// Characters outside ASCII become '?' before hashing. Each of the 16 hash bytes becomes
        /// two lowercase hex digits, giving a 32-character string.
        /// </summary>
        String MD5Hash(String text)
        {
            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(text));
            byte[] result = md5.Hash;

            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                strBuilder.Append(result[i].ToString("x2"));
            }

            return strBuilder.ToString();
        }
    }
}
