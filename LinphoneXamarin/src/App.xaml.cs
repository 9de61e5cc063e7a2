/*
 * The application object starts the SIP core, applies saved settings, registers itself as the
 * listener for login, info-process and SDK-contact callbacks, and picks the first page from the
 * saved credential and the launch action. Login callbacks then finish that launch action: a
 * pending call is confirmed, a background keep-alive launch closes the app, and a failed login
 * either clears the credential or retries after ten seconds. After the info process, the image
 * process runs. External contacts are updated only once both the image process and the SDK
 * contacts have finished, tracked by two flags. Going to sleep writes the contact list to storage.
 */
using System;
using Xamarin.Forms;
using LinphoneXamarin.Services;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using LinphoneXamarin.components;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using LinphoneXamarin.EsfUtil;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Essentials;
using AndroidX.Core.App;
using Contact = LinphoneXamarin.Entities.Contact;

namespace LinphoneXamarin
{
    public partial class App : Application, LoginRegistrationListener, MyInfoProccessListener, ISDKContactListener
    {
        /// <summary>
        /// Order matters here: the core is initialized before settingsHandler, which writes
        /// MicGainDb on that core, and the theme is set there before any setPageColors call reads
        /// UserAppTheme.
        /// </summary>
        public App(IntPtr context)
        {
            LinphoneBase linphone = LinphoneBase.Instance;
            linphone.init(context);
            this.LinphoneCore = linphone.linphoneCore;
            // Both flags start false; updateExternalContacts runs only when the second of
            // onImageProccessFinished and onSDKContactArrived sets its flag and sees the other
            // already true.
            this.isImageProcessfinished = false;
            this.isSDKContactsArrived = false;
            settingsHandler();
            
            AppCenter.Start("ios=<IOS_APP_SECRET>;" +
                "android=<ANDROID_APP_SECRET>;" +
              "uwp=<UWP_APP_SECRET>",
            typeof(Analytics), typeof(Crashes));

            // A null credential means no saved login, so the else branch shows the Login page
            // instead of restoring contacts and registering.
            LoginInfo cardential = MyFileSystem.Instance.loadLoginCardential(CardentialState.Fenleren);
            // The three listeners are assigned before register is called below, so every callback
            // from that registration reaches this object.
            FenlerenInfoService.Instance.myInfoProccessListener = this;

            LoginService.Instance.loginRegistrationListener = this;

            ContactService.Instance.sDKContactListener = this;

            if (cardential != null)
            {
                // Stored and phone-book contacts are loaded before the first page is built.
                loadData();

                // Registration is restarted only if it has not already reached AfterFenleren.
                if (LoginService.Instance.registrationProcess.CurrentState != MyRegistrationState.AfterFenleren)
                {
                    addLog("doing ReRegister");
                    LoginService.Instance.register(RegisterCommands.StartFenleren);
                }

                addLog("launch action: " + SharedData.Instance.launchAction.ToString());

                // The launch action is known here, before login finishes; onLoginSuccsses and
                // onLoginFailedAsync read it again to decide whether the app stays open.
                switch (SharedData.Instance.launchAction)
                {
                    case LaunchAction.REGISTRATION_LOST:
                        LoginService.Instance.loginRegistrationListener = this;
                        NavigationPage registerlostMainPage = new NavigationPage(new RegistrationLostPage());
                        registerlostMainPage.BarBackgroundColor = Xamarin.Forms.Color.FromHex("#313E82"); 
                        registerlostMainPage.Title = "Aeonix Touch";
                        MainPage = registerlostMainPage;
                        break;
                    // The shared isCallView flag is set before MainPage is constructed.
                    case LaunchAction.INCOMING_CALL:
                        addLog("goToCallView");
                        SharedData.Instance.isCallView = true;
                        NavigationPage callMainPage = new NavigationPage(new MainPage());
                        callMainPage.BarBackgroundColor = Xamarin.Forms.Color.FromHex("#313E82");
                        callMainPage.Title = "Aeonix Touch";
                        MainPage = callMainPage;
                        break;
                    default:
                        goToRootPage();
                        break;
                }
            }
            else
            {
                // No saved login: the login page is shown and its bar and background colors are
                // set from the current theme.
                NavigationPage loginMainPage = new NavigationPage(new Login());
                MainPage = loginMainPage;
                setPageColors();
            }
        }


        /// <summary>
        /// tel links are handled whether or not the user is logged in; any other link is used only
        /// when no credential is saved, the host matches, and the path has exactly three segments.
        /// </summary>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            addLog("OnAppLinkRequestReceived " + uri.OriginalString);
            if(uri.Scheme == "tel")
            {
                try
                {
                    // The first segment is cut at the first '%', so an encoded suffix is dropped:
                    // a segment of 1234%2A gives 1234.
                    string[] tel = uri.Segments[0].Split(new char[] { '%' });
                    if (uri.Segments != null && uri!=null && uri.Segments.Length > 0)
                    {
                        addLog("Should call to " + tel[0]);
                        // Until registration reaches AfterFenleren the number is parked in
                        // pendingCallTo and LaunchAction.CALLTO, and onLoginSuccsses dials it.
                        // Afterwards the user is asked right away.
                        if (LoginService.Instance.registrationProcess.CurrentState != MyRegistrationState.AfterFenleren)
                        {
                            SharedData.Instance.launchAction = LaunchAction.CALLTO;
                            pendingCallTo = tel[0];
                        }
                        else
                        {
                            confirmCallTo(tel[0]);
                        }
                    }
                }
                catch(Exception exc)
                {
                    // A failure parsing the number is logged and swallowed, and the method returns
                    // either way, so a tel link never falls through to the auto-register check.
                    addLog(exc.ToString());
                };
                return;
            }
            LoginInfo cardential = MyFileSystem.Instance.loadLoginCardential(CardentialState.Fenleren);
            if (cardential != null)
            {
                addLog("allready logged in, ignore link");
                return;
            }
            if (uri.Host.EndsWith("pbxhost.example", StringComparison.OrdinalIgnoreCase))
            {
                // For a path /atouch-auto-register/name, Segments is "/", "atouch-auto-register/"
                // and "name", which is three entries; the Replace strips the trailing slash from
                // the middle one before it is compared.
                if(uri.Segments != null && uri.Segments.Length == 3)
                {
                    string path = uri.Segments[1].Replace("/","");
                    string name = uri.Segments[2];
                    if((path == "atouch-auto-register") && (!String.IsNullOrEmpty(name)))
                    {
                        AppLinkHelper applink = new AppLinkHelper();
                        applink.onLinkPressed(name);
                    }
                }
            }
        }

        
        /// <summary>
        /// Resets the login listener to this object and replaces the whole navigation stack, so the
        /// colors are applied again to the new NavigationPage.
        /// </summary>
        public void goToRootPage()
        {
            LoginService.Instance.loginRegistrationListener = this;
            NavigationPage rootPage = new NavigationPage(new RootPage());
            MainPage = rootPage;
            setPageColors();
        }

        /// <summary>
        /// MainPage must be a NavigationPage: the as cast gives null otherwise, and setting a
        /// property on it then throws.
        /// </summary>
        public void setBarPageColors(bool isCall)
        {
            var navPage = MainPage as NavigationPage;
            if (isCall)
            {
                navPage.BarBackgroundColor = Xamarin.Forms.Color.FromHex("#142665");
                navPage.BarTextColor = Color.White;
            }
            else
            {
                navPage.BarBackgroundColor = Color.Transparent;
                navPage.BarTextColor = Color.Black;
            }
        }

        /// <summary>
        /// The bar stays transparent in both themes; only the bar text and the page background
        /// follow UserAppTheme, which settingsHandler sets from the saved display mode.
        /// </summary>
        public void setPageColors()
        {
            var navPage = MainPage as NavigationPage;
            navPage.BarBackgroundColor = Color.Transparent;
            navPage.BarTextColor = Color.Black;
            if (Application.Current.UserAppTheme == OSAppTheme.Dark)
            {
                    navPage.BarTextColor = Color.White;
                    navPage.BackgroundColor = Color.Black;
            }
            else
            {
                    navPage.BarTextColor = Color.Black;
                    navPage.BackgroundColor = Xamarin.Forms.Color.FromHex("#F8FBFC");
            }
        }

        async Task<bool> SetLaunchOnLogin_UWP_Async(bool shouldLaunchOnLogin)
        {
            return false;
        }


        /// <summary>
        /// Pushes the voicemail page onto the current navigation stack without animation, so back
        /// navigation returns to the page that was showing.
        /// </summary>
        public void goVMPage()
        {
            Page page = new VoiceMailPage();
            MainPage.Navigation.PushAsync(page, false);
        }


        /// <summary>
        /// The user's own contact is reset before stored contacts are loaded, then the voicemail
        /// group and phone-book contacts are added.
        /// </summary>
        private void loadData()
        {
            ContactService contactService = ContactService.Instance;
            contactService.resetMyContact();
            contactService.loadContact();
            contactService.setMyVoiceMailGroup();
            contactService.getPhoneBookContacts();
        }


        /// <summary>
        /// Set once in the constructor from the initialized core.
        /// </summary>
        public Linphone.Core LinphoneCore { get; set; }
        /// <summary>
        /// True after OnStart and OnResume, false after OnSleep.
        /// </summary>
        public bool isForeground { get; set; }
        public bool isImageProcessfinished { get; set; }
        public bool isSDKContactsArrived { get; set; }
        /// <summary>
        /// Number from a tel link that arrived before registration reached AfterFenleren;
        /// onLoginSuccsses dials it and then clears it.
        /// </summary>
        private string pendingCallTo;
        private ToolbarItem statusIcon;
        private ToolbarItem searchIcon;
        private int statusCounter;

        /// <summary>
        /// Each message goes both to the debug file under the APP tag and to the console.
        /// </summary>
        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "APP");
            System.Console.WriteLine("applog: "+ message);
        }

        /// <summary>
        /// Any exception in here is logged and every later step is skipped, including the
        /// ring-sound toggle.
        /// </summary>
        void settingsHandler()
        {
            try {
                MySettings settings = MyFileSystem.Instance.loadSettings();
                addLog(String.Format("IsFirstLaunchForCurrentVersion: {0}", VersionTracking.IsFirstLaunchForCurrentVersion));
                addLog(String.Format("IsFirstLaunchForCurrentBuild: {0}", VersionTracking.IsFirstLaunchForCurrentBuild));

                SharedData sharedData = SharedData.Instance;
                // Saved settings are replaced by defaults not only when none exist but on the
                // first launch of each new version or build, so an update discards earlier
                // choices.
                if (settings == null || VersionTracking.IsFirstLaunchForCurrentVersion || VersionTracking.IsFirstLaunchForCurrentBuild)
                {
                    settings = new MySettings();
                    MyFileSystem.Instance.saveSettings(settings);
                }
                settings.loadlangResources();
                LinphoneBase.Instance.linphoneCore.MicGainDb = settings.micGain;
                LinphoneBase.Instance.setNatSettings(true);
                sharedData.isCollaborateAllowed = MyFileSystem.Instance.loadIsCollaborateAllowed();
                // DARK and LIGHT force a theme; DEFAULT copies the theme the system requests at
                // this moment.
                if (settings.displayMode != DISPLAY_MODE.DEFAULT)
                {
                    if (settings.displayMode == DISPLAY_MODE.DARK)
                        Xamarin.Forms.Application.Current.UserAppTheme = OSAppTheme.Dark;
                    else
                        Xamarin.Forms.Application.Current.UserAppTheme = OSAppTheme.Light;
                }
                else
                    Xamarin.Forms.Application.Current.UserAppTheme = Xamarin.Forms.Application.Current.RequestedTheme;
                // The current activity is expected to implement RingListener; if it does not, the
                // cast gives null and the call throws into the catch below.
                var ring = (Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity as RingListener);
                ring.onRingSoundToggled(settings.isRingSound);
            } catch (Exception exc)
            {
                addLog(exc.ToString());
            }
        }

        protected override void OnStart()
        {
            addLog("OnStart()");
            isForeground = true;
        }

        protected override void OnSleep()
        {
            // Only Fenleren and PhoneBook contacts are written; other contact types are not
            // persisted. The list is saved before myContact is copied, so a failure copying
            // myContact still leaves the list saved.
            addLog("OnSleep()");
            isForeground = false;
            ContactService cs = ContactService.Instance;
            MyFileSystem fs = MyFileSystem.Instance;
            List<BaseContact> contactList = new List<BaseContact>();
            try {
                // Each kept contact is copied field by field into a BaseContact, which is the
                // shape saveContacts stores.
                List<Contact> cList = cs.allContacts;
                foreach (Contact contact in cList)
                {
                    if (contact.type == ContactType.Fenleren || contact.type == ContactType.PhoneBook)
                    {
                        BaseContact baseContact = new BaseContact();
                        baseContact.imageSignature = contact.imageSignature;
                        baseContact.isFav = contact.isFav;
                        baseContact.presenceStatus = contact.presenceStatus;
                        baseContact.primaryAlias = contact.primaryAlias;
                        baseContact.type = contact.type;
                        baseContact.userName = contact.userName;
                        baseContact.allAliases = contact.allAliases;
                        baseContact.allExternalAliases = contact.allExternalAliases;
                        baseContact.displayName = contact.displayName;
                        baseContact.description = contact.description;
                        baseContact.department = contact.department;
                        baseContact.company = contact.company;
                        baseContact.homeAddress = contact.homeAddress;
                        baseContact.phonebook = contact.phonebook;
                        baseContact.email = contact.email;
                        contactList.Add(baseContact);
                    }
                }   
                fs.saveContacts(contactList);
                Contact myContact = cs.myContact;
                // The user's own contact gets the same fields as the list entries except isFav.
                BaseContact myBaseContact = new BaseContact();
                myBaseContact.imageSignature = myContact.imageSignature;
                myBaseContact.presenceStatus = myContact.presenceStatus;
                myBaseContact.primaryAlias = myContact.primaryAlias;
                myBaseContact.type = myContact.type;
                myBaseContact.userName = myContact.userName;
                myBaseContact.allAliases = myContact.allAliases;
                myBaseContact.allExternalAliases = myContact.allExternalAliases;
                myBaseContact.displayName = myContact.displayName;
                myBaseContact.description = myContact.description;
                myBaseContact.department = myContact.department;
                myBaseContact.company = myContact.company;
                myBaseContact.homeAddress = myContact.homeAddress;
                myBaseContact.phonebook = myContact.phonebook;
                myBaseContact.email = myContact.email;

                fs.saveMyContact(myBaseContact);
            } catch (Exception exc) {
                // Save errors go only to the console, not to the debug file written by addLog.
                System.Console.WriteLine(exc);
            }
        }

        protected override void OnResume()
        {
            addLog("OnResume()");
            isForeground = true;
        }


        /// <summary>
        /// Three outcomes: a background launch for an incoming call or lost registration closes the
        /// app; ForcedStop logs out; any other error schedules one retry.
        /// </summary>
        public async Task onLoginFailedAsync(LoginError loginError)
        {
            if(SharedData.Instance.launchAction == LaunchAction.INCOMING_CALL || SharedData.Instance.launchAction == LaunchAction.REGISTRATION_LOST)
            {
                addLog("onLoginFailedAsync(): do destroyApp");
                var handler = (Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity as lifeCycleHandler);
                handler.doDestroy("destroy app because Login Failed");
            }
            else if (loginError == LoginError.ForcedStop) {
                // Clearing the saved credential makes the next start show the Login page instead
                // of registering.
                MyFileSystem.Instance.saveLoginCardential(null, CardentialState.Fenleren);
                ContactService.Instance.resetMyContact();
                var page = new NavigationPage(new Login());
                MainPage = page;
                return;
            }
            else {
                // The task sleeps ten seconds on a worker thread, then registers again only if a
                // credential is still saved, so logging out during the wait cancels the retry.
                Task reRegisterTask = new Task(() =>
                {
                    addLog("onLoginFailed will ReRegister in 10 seconds");
                    System.Threading.Thread.Sleep(10000);
                    if (MyFileSystem.Instance.loadLoginCardential(CardentialState.Fenleren) != null)
                    {
                        addLog("doing ReRegister");
                        LoginService.Instance.register(RegisterCommands.StartFenleren);
                    }
                });
                reRegisterTask.Start();
            }
        }

        /// <summary>
        /// Runs the follow-up for the launch action, then subscribes to info; the three keep-alive
        /// cases return early and never subscribe.
        /// </summary>
        public void onLoginSuccsses()
        {
            addLog("onLoginSuccsses(), launch action is: " + SharedData.Instance.launchAction.ToString());
                switch (SharedData.Instance.launchAction)
                {
                    case LaunchAction.CALLTO:
                        // pendingCallTo was set by OnAppLinkRequestReceived together with
                        // LaunchAction.CALLTO.
                        confirmCallTo(this.pendingCallTo);
                        this.pendingCallTo = null;
                        break;
                    // These launch actions only needed the registration refreshed, so every
                    // notification is cancelled and the app closes.
                    case LaunchAction.REGISTRATION_LOST:
                    case LaunchAction.NEW_IM:
                    case LaunchAction.ISSUE_MWI:
                        addLog("onLoginSuccsses(): do destroyApp");

                        var context = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext;
                        NotificationManagerCompat notificationManager = NotificationManagerCompat.From(context);
                        notificationManager.CancelAll();

                        var handler = (Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity as lifeCycleHandler);
                        handler.doDestroy("destroy app because finish keep alive");
                        return;
                    case LaunchAction.INCOMING_CALL:
                        // One-shot timer (returns false): if the user has no call 6000 ms after
                        // login, the app closes instead of staying open with no call.
                        Device.StartTimer(TimeSpan.FromMilliseconds(6000), () =>
                        {
                            if (CallService.Instance.myCalls.Count == 0)
                            {
                                addLog("destroy app since expecting incoming call that did not arrived!");
                                var handler = (Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity as lifeCycleHandler);
                                handler.doDestroy("destroy app because expecting incoming call that did not arrived!");
                            }
                            return false;
                        });
                        break;
                    default:
                        // The alert shows only when no connection profile is Wi-Fi and the user
                        // has not turned it off with the dont_show button.
                        if (!isWifiNetwork() && MyFileSystem.Instance.loadSettings().showWIFIAlert)
                        {
                            // The login callback can come on a registration thread: the alert goes
                            // to the UI thread and is awaited there.
                            Device.BeginInvokeOnMainThread(async () => await displayWifiAlertAsync());
                        }
                        break;
                }
            FenlerenInfoService.Instance.subscribetr87();
        }

        /// <summary>
        /// Marshals to the UI thread; the call starts only if the user answers yes, with the
        /// alert's text direction read from the FlowDirection resource.
        /// </summary>
        private void confirmCallTo(string number)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool response = await MainPage.DisplayAlert("", "Call " + number + "?", "yes", "no", (FlowDirection)Application.Current.Resources["FlowDirection"]);
                if (response)
                {
                    CallService.Instance.callAsync(number, "", false, "", false);
                }
            });
        }

        /// <summary>
        /// True when any active profile is Wi-Fi, even if cellular is also present.
        /// </summary>
        private bool isWifiNetwork()
        {
            var profiles = Connectivity.ConnectionProfiles;
            return profiles.Contains(ConnectionProfile.WiFi);
        }

        private async Task displayWifiAlertAsync()
        {
            bool response = await MainPage.DisplayAlert("", (string)Application.Current.Resources["wifi_alert"], 
                (string)Application.Current.Resources["ok"], (string)Application.Current.Resources["dont_show"],(FlowDirection)Application.Current.Resources["FlowDirection"]);
            // DisplayAlert returns false for the second button, dont_show; settings are reloaded
            // right before the change so other saved values stay as they are on disk.
            if (!response)
            {
                addLog("don't show again Wi-Fi alert again!");
                MyFileSystem fs = MyFileSystem.Instance;
                MySettings settings = fs.loadSettings();
                settings.showWIFIAlert = false;
                fs.saveSettings(settings);
            }
        }

        /// <summary>
        /// The answer is passed to OnVideoClicked whether it is yes or no.
        /// </summary>
        internal void displayRemoteVideoRequest()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool response = await MainPage.DisplayAlert("", "Do you want to switch to video", "yes", "no",(FlowDirection)Application.Current.Resources["FlowDirection"]);
                CallService.Instance.OnVideoClicked(response);
            });
        }

        /// <summary>
        /// Not awaited: the method returns while the alert is still on screen.
        /// </summary>
        internal void displayGzipAlert()
        {
            MainPage.DisplayAlert("",
                                (string)Application.Current.Resources["gzip_alert"],
                                    (string)Application.Current.Resources["ok"]);
        }
        internal void displayZoomAlert()
        {
            MainPage.DisplayAlert("Aeonix Collaboration feature is not enabled", "Please consult with system administrator",
                (string)Application.Current.Resources["ok"]);
        }
        public void onLoginLevelUp(int precent, MyRegistrationState registrationState)
        {
        }

        /// <summary>
        /// The launch action goes back to DEFAULT here, so any later login callback takes the
        /// default branch.
        /// </summary>
        public void onInfoProccessFinished()
        {
            addLog("onInfoProccessFinished(), launch action is: " + SharedData.Instance.launchAction.ToString());

            List<MyCall> myCallList = CallService.Instance.myCalls;

            SharedData.Instance.launchAction = LaunchAction.DEFAULT;

            if(myCallList != null)
            {
                bool isSnapshotRequired = false;
                // A call with an empty callid needs a device snapshot; the snapshot request is
                // sent instead of the image process, and the image process is not started from
                // this call.
                foreach(MyCall call in myCallList)
                {
                    if((call != null) && call.callid.Equals(""))
                    {
                        isSnapshotRequired = true;
                    }
                }
                if(isSnapshotRequired)
                {
                    FenlerenInfoService.Instance.getSnapShotDeviceRequest();
                    return;
                }
            }
            
            ImgService imgService = ImgService.Instance;
            // This object is set as the image service's listener so that onImageProccessFinished
            // below is called.
            imgService.myInfoProccessListener = this;
            imgService.updateImageproccess(true);
        }

        /// <summary>
        /// Example: if SDK contacts arrived first, isSDKContactsArrived is already true, so this
        /// call triggers the update; if not, onSDKContactArrived will trigger it later.
        /// </summary>
        public void onImageProccessFinished()
        {
            addLog("onImageProccessFinished");
            isImageProcessfinished = true;
            if(isSDKContactsArrived)
            {
                updateExternalContacts();
            }

        }

        /// <summary>
        /// Mirror of onImageProccessFinished: whichever of the two arrives second starts the
        /// update.
        /// </summary>
        public void onSDKContactArrived()
        {
            addLog("onSDKContactArrived()");
            isSDKContactsArrived = true;
            if(isImageProcessfinished)
            {
                updateExternalContacts();
            }
        }

        /// <summary>
        /// Settings are read fresh on every call; the upload-all flag decides whether all contacts
        /// are sent.
        /// </summary>
        void updateExternalContacts()
        {
            MySettings settings = MyFileSystem.Instance.loadSettings();
            if (settings.IsSyncContacts)
            {
                addLog("Fire updateExternalContacts()");
                FenlerenInfoService.Instance.updateExternalContacts(settings.shouldUploadAllcontacts);
            }
            else
            {
                addLog("Sync external contacts is disabled!");
            }
        }

        public void onAutoLoginRequest()
        {
        }
    }
}
