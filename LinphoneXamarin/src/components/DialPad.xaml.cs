/*
 * Builds a dialed number in one shared StringBuilder from keypad buttons, a label's TabIndex, a
 * long press (which adds "+") or typed text, and copies each change into search.alias, number and
 * inumber. Calling looks up a contact by that number and hands both to CallService. The search
 * control reports call, message, contact-info and scroll events through commands set in the
 * constructor. Scrolling hides the keypad grid and shows a button that restores it, and leaving
 * the page restores it too.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LinphoneXamarin.Util;
using LinphoneXamarin.Services;
using LinphoneXamarin.Entities;
using System.Text;
using Plugin.Vibrate;
using LinphoneXamarin;
using LinphoneXamarin.components.userControllers;

namespace LinphoneXamarin.components
{
    public partial class DialPad : ContentPage
    {
        private RowDefinitionCollection bigRowDefinitions;
        private RowDefinitionCollection smallRowDefinitions;
        /// <summary>
        /// Holds the current number; every path that changes it also writes it to search.alias,
        /// number.Text and inumber.Text so all three stay equal.
        /// </summary>
        private StringBuilder phoneNumber = new StringBuilder("");
        public System.Windows.Input.ICommand longPressCommand { get; private set; }
        public System.Windows.Input.ICommand clearAllCommand { get; private set; }
        public DialPad()
        {
            InitializeComponent();
            // Each new DialPad assigns _CallListView as the listener on these three singleton
            // services, replacing whatever listener they held.
            CallService.Instance.componentCallsListener = _CallListView;
            FenlerenInfoService.Instance.uIInfoListener = _CallListView;
            LoginService.Instance.loginRegistrationUiListener = _CallListView;

            NavigationPage.SetHasNavigationBar(this, false);

            longPressCommand = new Command<string>(onlongPressed);
            clearAllCommand = new Command<string>(onClearAll);

            // The command object itself is the button's BindingContext, so bindings declared on
            // zeroBtn and clearBtn resolve against these commands.
            zeroBtn.BindingContext = longPressCommand;
            clearBtn.BindingContext = clearAllCommand;
            // Array commands carry positional values; for calls the order is address, user name,
            // video flag as text, display name.
            search.CallCommand = new Command<string[]>(onCallPressed);
            search.ScrollCommand = new Command<bool>(onScrolled);
            search.ContactinfoCommand = new Command<string>(onContactInfoPressed);
            search.MessageCommand = new Command<string[]>(onMessagePressed);

            var smallRow = new RowDefinition() { Height = 30 };
            var bigRow = new RowDefinition() { Height = 55 };
            bigRowDefinitions = new RowDefinitionCollection() { bigRow, bigRow, bigRow, bigRow, bigRow };
            smallRowDefinitions = new RowDefinitionCollection();
            bigRowDefinitions.Add(smallRow);
            bigRowDefinitions.Add(smallRow);
            bigRowDefinitions.Add(smallRow);
            bigRowDefinitions.Add(smallRow);
            bigRowDefinitions.Add(smallRow);
            bigRowDefinitions.Add(smallRow);

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            addLog("OnAppearing"); 
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            addLog("OnDisappearing");
            // The handler ignores its arguments, so nulls are passed; this puts the keypad back on
            // screen for the next visit.
            onDialPadBtn(null, null);
        }
        private void onContactInfoPressed(string userName)
        {
            Page contactDetailPage = new contactDetail(userName, null);
            Navigation.PushAsync(contactDetailPage, false);
        }
        private void onMessagePressed(string[] names)
        {
            Messages messages = new Messages(names[0], names[1], ChatType.IM);
            Navigation.PushAsync(messages, false);
        }
        private void onlongPressed(string val)
        {
            doSetPhoneNumber("+", true);
        }
        private void onCallPressed(string[] names)
        {
            // Video is chosen only when names[2] is exactly "True", the text bool.ToString()
            // produces; "true" would start an audio call.
            CallService.Instance.callAsync(names[0], names[1], names[2].Equals("True"), names[3], false);
        }
        private void onScrolled(bool val)
        {
            // The flag takes the visibility before hiding: the first scroll with the keypad shown
            // leaves it true and hides the grid, and a second scroll sets it false until
            // onDialPadBtn sets it true again.
            search.shuoldNotifyScrolling = controlGrid.IsVisible;
            if (controlGrid.IsVisible)
            {
                dialPadBtn.IsVisible = true;
                controlGrid.IsVisible = false;
                clearBtn.IsVisible = false;
                // The search list takes the whole layout height while the keypad is hidden;
                // onDialPadBtn sets -1 to return to automatic sizing.
                search.HeightRequest = stack_layout.Height;
            }
        }
        void onDialEntryClicked(object sender, TextChangedEventArgs e)
        {
            addLog("TextChangedEventArg: " + e.NewTextValue);
            // Typed text replaces the whole number rather than appending; clearing the field to
            // empty runs onClearAll, which also vibrates.
            if (e.NewTextValue.Length > 0)
            {

                doSetPhoneNumber(e.NewTextValue, false);
            }
            else
            {
                onClearAll();
            }
        }
        void onDialPadBtn(object sender, EventArgs e)
        {
            controlGrid.IsVisible = true;
            dialPadBtn.IsVisible = false;
            clearBtn.IsVisible = true;
            search.HeightRequest = -1;
            search.shuoldNotifyScrolling = true;
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "DailPad");
            Console.WriteLine("tracer56: " + message);
        }
        void onClearAll(string val = "")
        {
            // The reset is posted to the main thread, so it runs after the caller returns, e.g.
            // after doCall has already started the call.
            Device.BeginInvokeOnMainThread(() =>
            {
                phoneNumber.Clear();
                search.alias = phoneNumber.ToString();
                number.Text = phoneNumber.ToString();
                inumber.Text = phoneNumber.ToString();
                clearBtn.IsVisible = false;
                CrossVibrate.Current.Vibration();
            });
        }
        void onDialPadClicked(object sender, EventArgs e)
        {

            Button button = (Button)sender;
            doSetPhoneNumber(button.Text, true);
        }

        void onLabelClicked(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            // The digit comes from the label's TabIndex, so a label with TabIndex 7 appends "7".
            doSetPhoneNumber(label.TabIndex.ToString(), true);
        }

        public void onBackClicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        public void OnEnterPressed(object sender, EventArgs e)
        {
            doCall(false);
        }

        void doSetPhoneNumber(string val, bool isFromDialPad)
        {

            // Empty number: append and show the clear button; typed text: replace; keypad input:
            // append, e.g. "12" plus "3" gives "123", while typed "45" gives "45".
            if (phoneNumber.Length == 0)
            {
                phoneNumber.Append(val);
                clearBtn.IsVisible = true;
            }
            else if (!isFromDialPad)
            {
                phoneNumber.Clear();
                phoneNumber.Append(val);
            }
            else
            {
                phoneNumber = phoneNumber.Insert(phoneNumber.Length, val);
            }
            search.alias = phoneNumber.ToString();
            number.Text = phoneNumber.ToString();
            inumber.Text = phoneNumber.ToString();

        }
        void OnCallClicked(object sender, EventArgs e)
        {
            doCall(false);
        }
        void OnVideoCallClicked(object sender, EventArgs e)
        {
            doCall(true);
        }
        void doCall(bool isVideo)
        {
            // An empty number does nothing; with no contact matching the number, user name and
            // display name are passed as empty strings.
            if (phoneNumber.ToString().Length > 0)
            {
                Contact contact = ContactService.Instance.getContactByAlias(phoneNumber.ToString());
                CallService.Instance.callAsync(phoneNumber.ToString(), contact != null ? contact.userName : "", isVideo, contact != null ? contact.displayName : "", false);
                onClearAll();

            }
        }

        void clear(object sender, EventArgs e)
        {
            // Backspace: "123" becomes "12", while a one-character or empty number goes through
            // onClearAll, which also hides the clear button and vibrates.
            if (phoneNumber.Length > 1)
            {
                phoneNumber = phoneNumber.Remove(phoneNumber.Length - 1, 1);
                search.alias = phoneNumber.ToString();
                number.Text = phoneNumber.ToString();
                inumber.Text = phoneNumber.ToString();
            }
            else
            {
                onClearAll();
            }

        }
    }

}
