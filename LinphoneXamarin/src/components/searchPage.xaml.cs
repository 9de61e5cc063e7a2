/*
 * Hosts a search control and answers its commands by opening a contact's detail page, opening an
 * IM, SMS or WhatsApp conversation, or placing a call, and it hides the Android soft keyboard when
 * the list scrolls. The string-array payloads are read by position, so the search control must
 * fill them in that order. The conversation and call handlers remove this page from the navigation
 * stack, so going back from the new screen skips the search.
 */
using System;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class searchPage : ContentPage
    {

        public searchPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            search.ContactinfoCommand = new Command<string>(onContactInfoPressed);
            search.MessageCommand = new Command<string[]>(onMessagePressed);
            search.SMSCommand = new Command<string[]>(onSMSPressed);
            search.WhatsappCommand = new Command<string[]>(onWhatsappPressed);
            search.CallCommand = new Command<string[]>(onCallPressed);
            search.ScrollCommand = new Command<bool>(onScrolled);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This is set on every appearance, including a return from the contact detail page
            // pushed above this one.
            search.isSearchInput = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void onScrolled(bool val)
        {
            addLog("onScrolled");
            global::Android.Views.InputMethods.InputMethodManager im = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.GetSystemService(global::Android.App.Application.InputMethodService) as global::Android.Views.InputMethods.InputMethodManager;
            // With no focused view the token is null and the keyboard is left alone.
            global::Android.OS.IBinder windowToken = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.CurrentFocus?.WindowToken;
            if (im != null && windowToken != null)
            {
                im.HideSoftInputFromWindow(windowToken, 0);
            }
        }
        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "searchPage");
            System.Console.WriteLine("dbg01: " + message);
        }

        void onContactInfoPressed(string userName)
        {
            Page page = new contactDetail(userName);
            Navigation.PushAsync(page, false);
        }

        void onMessagePressed(string[] names)
        {
            Page page = new Messages(names[0], names[1], ChatType.IM);
            Navigation.PushAsync(page, false);
            Navigation.RemovePage(this);
        }

        void onSMSPressed(string[] names)
        {
            // The title joins name and number, so names {"555", "Ann"} give "Ann(555)"; IM uses
            // the bare name instead.
            Page page = new Messages(names[0], names[1] + "(" + names[0] + ")", ChatType.SMS);
            Navigation.PushAsync(page, false);
            Navigation.RemovePage(this);
        }

        void onWhatsappPressed(string[] names)
        {
            Page page = new Messages(names[0], names[1] + "(" + names[0] + ")", ChatType.WHATSAPP);
            Navigation.PushAsync(page, false);
            Navigation.RemovePage(this);
        }

        void onCallPressed(string[] names)
        {
            Navigation.RemovePage(this);
            // The flag is true only for the exact string "True" (as bool.ToString gives), so
            // "true" counts as false, and the array needs at least four entries.
            CallService.Instance.callAsync(names[0], names[1], names[2].Equals("True"), names[3]);
        }
    }
}
