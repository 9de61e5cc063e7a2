/*
 * Wires the main screen's child views together and hands the call bar to CallService,
 * FenlerenInfoService and LoginService as their listener each time the page appears. As
 * CallService's callViewInitiater it pushes MainPage when a call view is wanted and takes every
 * MainPage off the stack when it is not; both steps run through BeginInvokeOnMainThread because
 * they change navigation. The phone book is requested only if ContactService has not requested it
 * yet.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
    /// <summary>
    /// The main screen after login: top bar (search, my presence), the calls bar, speed dials and
    /// the favourites, recent, chats and dial tabs, with the keypad, voicemail and bug-report ways
    /// in. It opens the call view when a call starts and closes it when the last call is gone.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : ContentPage, CallViewInitiater
    {
        /// <summary>
        /// Offered in this order; the sheet shows each presence's text and the tapped text is
        /// matched back to its presence.
        /// </summary>
        private static readonly Presence[] choosable = { Presence.ONLINE, Presence.BUSY, Presence.DND, Presence.MEETING, Presence.OFFLINE };

        public RootPage()
        {
            InitializeComponent();
            topBar.SearchCommand = new Command(() => Navigation.PushAsync(new searchPage(), false));
            topBar.SelectPresenceCommand = new Command(onSelectPresence);
            ((INotifyPropertyChanged)topBar.BindingContext).PropertyChanged += (s, e) => showMyName();
            speedDials.ToggleActionsComponentCommand = new Command<SpeedDial>(sd =>
            {
                urlActions.urlSpeedDial = sd;
                // Each tap flips the panel, whichever URL speed dial was tapped, after pointing it
                // at that one.
                urlActions.IsVisible = !urlActions.IsVisible;
            });
            speedDials.visibiltyCommand = new Command<bool>(visible => urlActions.IsVisible = visible);
            urlActions.ActionsComponentTappedCommand = new Command<UrlAction>(a => urlActions.IsVisible = false);
            if (!ContactService.Instance.phoneBookRequested)
                ContactService.Instance.getPhoneBookContacts();
            showMyName();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallService.Instance.componentCallsListener = callListView;
            FenlerenInfoService.Instance.uIInfoListener = callListView;
            LoginService.Instance.loginRegistrationUiListener = callListView;
            CallService.Instance.callViewInitiater = this;
            // Another page's bar may have taken the call updates meanwhile; a bar still
            // reconnecting keeps its message.
            if (LoginService.Instance.registrationProcess.CurrentState == MyRegistrationState.AfterFenleren)
                callListView.onListUpdated(CallService.Instance.myCalls);
        }

        private void showMyName()
        {
            Title = ContactService.Instance.myContact?.displayName ?? "";
        }

        private async void onSelectPresence()
        {
            string choice = await DisplayActionSheet("Presence", "Cancel", null, choosable.Select(MyContanctVM.presenceText).ToArray());
            // A cancelled or dismissed sheet gives text that matches no presence, so nothing is
            // set.
            foreach (Presence p in choosable.Where(p => MyContanctVM.presenceText(p) == choice))
                FenlerenInfoService.Instance.setMyPresence(p);
        }

        private void onTabClicked(object sender, EventArgs e)
        {
            // Only the view whose tab button sent the click stays visible.
            favorites.IsVisible = sender == favoritesTab;
            recents.IsVisible = sender == recentTab;
            chats.IsVisible = sender == chatsTab;
            dial.IsVisible = sender == dialTab;
            // Opening the dial tab focuses its entry so the number can be typed at once.
            if (dial.IsVisible)
                dial.focusEntry();
        }

        private void onKeypadClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new DialPad(), false);
        }

        private void onVoiceMailClicked(object sender, EventArgs e)
        {
            ((App)Application.Current).goVMPage();
        }

        private void onBugReportClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BugReport(), false);
        }

        public void onInitiateCallView()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // At most one MainPage: a repeat request while one is on the stack does nothing.
                if (!Navigation.NavigationStack.OfType<MainPage>().Any())
                    Navigation.PushAsync(new MainPage(), false);
            });
        }

        public void onDestroyCallView()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // ToList copies the matches first, since removing pages changes the stack being
                // walked.
                foreach (MainPage page in Navigation.NavigationStack.OfType<MainPage>().ToList())
                {
                    // The page on top is popped and any lower one removed in place; e.g. with
                    // RootPage, MainPage, searchPage, MainPage is removed and searchPage stays on
                    // top.
                    if (page == Navigation.NavigationStack.Last())
                        Navigation.PopAsync(false);
                    else
                        Navigation.RemovePage(page);
                }
            });
        }
    }
}
