/*
 * A dial pad view that builds a phone number in one StringBuilder from keypad buttons, digit
 * labels, a long press and typed text, and copies it to the entry and to the search component's
 * alias after each change. Call, video call, SMS and WhatsApp actions read that buffer, and calls
 * clear it afterwards. The constructor wires the search component with commands so its results can
 * start calls or push contact and message pages through this view's Navigation. Scrolling the
 * search list hides the keypad grid, and the dial pad button brings it back.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Plugin.Vibrate;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialComponent : ContentView
    {
        private RowDefinitionCollection bigRowDefinitions;
        private RowDefinitionCollection smallRowDefinitions;
        /// <summary>
        /// Holds the number being dialed; each edit path changes it and then writes its text to
        /// search.alias and inumber.Text so the two stay in step.
        /// </summary>
        private StringBuilder phoneNumber = new StringBuilder("");
        public ICommand longPressCommand { get; private set; }
        public ICommand clearAllCommand { get; private set; }
        public DialComponent()
        {
            InitializeComponent();

            longPressCommand = new Command<string>(onlongPressed);
            clearAllCommand = new Command<string>(onClearAll);
            // The zero button gets the long-press command as its binding context; that command
            // inserts "+" through the keypad path.
            this.zeroBtn.BindingContext = this.longPressCommand;
            this.clearBtn.BindingContext = this.clearAllCommand;

            // Call results arrive as a string array: address, user name, a video flag as text, and
            // a display name.
            search.CallCommand = new Command<string[]>(onCallPressed);
            search.ScrollCommand = new Command<Boolean>(onScrolled);
            search.ContactinfoCommand = new Command<string>(onContactInfoPressed);
            search.MessageCommand = new Command<string[]>(onMessagePressed);
            search.SMSCommand = new Command<string[]>(onSMSPressed);
            search.WhatsappCommand = new Command<string[]>(onWhatsappPressed);

            // The same two RowDefinition objects are reused: five rows of 55 followed by six rows
            // of 30.
            RowDefinition smallRow = new RowDefinition { Height = 30 };
            RowDefinition bigRow = new RowDefinition { Height = 55 };
            bigRowDefinitions =
                new RowDefinitionCollection {bigRow, bigRow, bigRow, bigRow, bigRow, smallRow, smallRow, smallRow, smallRow, smallRow, smallRow};
            configButtons();
        }

        /// <summary>
        /// Logs and reapplies the SMS and WhatsApp button state, which also closes the more menu.
        /// </summary>
        public void focusEntry()
        {
            addLog("DialComponent appear");
            configButtons();
       }
        private void onContactInfoPressed(string userName)
        {
            Page contactDetailPage = new LinphoneXamarin.components.contactDetail(userName, null);
            Navigation.PushAsync(contactDetailPage, false);
        }
        private void onMessagePressed(string[] names)
        {
            // names[0] is the address and names[1] the display name.
            Page messagePage = new LinphoneXamarin.components.Messages(names[0], names[1], ChatType.IM);
            Navigation.PushAsync(messagePage, false);
        }
        private void onSMSPressed(string[] names)
        {
            // The title puts the address in parentheses after the name, e.g. "Ann(555)"; the
            // WhatsApp title adds a space, giving "Ann (555)".
            Page messagePage = new LinphoneXamarin.components.Messages(names[0], names[1] + "(" + names[0] + ")", ChatType.SMS);
            Navigation.PushAsync(messagePage, false);
        }
        private void onWhatsappPressed(string[] names)
        {
            Page messagePage = new LinphoneXamarin.components.Messages(names[0], names[1] + " (" + names[0] + ")", ChatType.WHATSAPP);
            Navigation.PushAsync(messagePage, false);
        }
        private void onlongPressed(string val)
        {
            doSetPhoneNumber("+",true);
        }
        private void onCallPressed(string[] names)
        {
            // The video flag is compared to the exact text "True", as Boolean.ToString produces;
            // "true" or anything else starts a voice call.
            CallService.Instance.callAsync(names[0], names[1], names[2].Equals("True") ,names[3], false);
        }
        private void onScrolled(Boolean val)
        {
            // While the keypad is shown, scroll notifications stay on and the first scroll hides
            // it; once it is hidden, the next scroll turns them off until onDialPadBtn turns them
            // on again.
            search.shuoldNotifyScrolling = controlGrid.IsVisible;
            if (controlGrid.IsVisible)
            {
                dialPadBtn.IsVisible = true;
                controlGrid.IsVisible = false;
                clearBtn.IsVisible = false;
                search.HeightRequest = stack_layout.Height;
            }
        }
        /// <summary>
        /// Non-empty text goes in with isFromDialPad false, so it replaces the buffer, because the
        /// entry already holds the whole number; empty text clears everything and vibrates.
        /// </summary>
        private void onDialEntryClicked(object sender, TextChangedEventArgs e)
        {
            addLog("TextChangedEventArg: " + e.NewTextValue);
            if (e.NewTextValue.Length > 0)
            {
                doSetPhoneNumber(e.NewTextValue, false);
            }
            else
            {
                onClearAll();
            }
        }
        private void onDialPadBtn(object sender, EventArgs e)
        {
            controlGrid.IsVisible = true;
            dialPadBtn.IsVisible = false;
            clearBtn.IsVisible = true;
            // A request of -1 returns the list to its default size instead of the stack layout
            // height set in onScrolled.
            search.HeightRequest = -1;
            search.shuoldNotifyScrolling = true;
        }
        private void addLog(String message)
        {
            MyFileSystem.Instance.writeDebug(message, "DailPad");
            Console.WriteLine("tracer56: " + message);
        }
        private void onClearAll(string val="")
        {
            // All updates are queued on the main thread; callers such as doCall return before the
            // buffer is cleared.
            Device.BeginInvokeOnMainThread(() => {
                this.phoneNumber.Clear();
                search.alias = this.phoneNumber.ToString();
                inumber.Text = this.phoneNumber.ToString();
                clearBtn.IsVisible = false;

                CrossVibrate.Current.Vibration();
            });
        }
        private void onDialPadClicked(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            doSetPhoneNumber(btn.Text, true);
        }

        private void onLabelClicked(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            // The label's TabIndex is used as the digit, so each digit label's TabIndex must equal
            // the digit it shows.
            doSetPhoneNumber(lbl.TabIndex.ToString(), true);
        }

        public void onBackClicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        public void OnEnterPressed( object sender, EventArgs e)
        {
            doCall(false);
        }
        /// <summary>
        /// Into an empty buffer any value is appended and the clear button is shown. Otherwise
        /// keypad input is appended and typed input replaces the buffer: "12" plus keypad "3" gives
        /// "123", while typed "129" gives "129".
        /// </summary>
        private void doSetPhoneNumber(String val, Boolean isFromDialPad)
        {
            if (this.phoneNumber.Length == 0)
            {
                this.phoneNumber.Append(val);
                clearBtn.IsVisible = true;
            }
            else
            {
                if (!isFromDialPad)
                {
                    this.phoneNumber.Clear();
                    this.phoneNumber.Append(val);
                }
                else
                {
                    // Inserting at Length appends at the end.
                    this.phoneNumber = this.phoneNumber.Insert(this.phoneNumber.Length, val);
                }
            }
            search.alias = this.phoneNumber.ToString();
            inumber.Text = this.phoneNumber.ToString();
        }

        private void OnMoreClicked(object sender, EventArgs e)
        {
            moreContainer.IsVisible = !moreContainer.IsVisible;
        }

        private void closeMore(object sender, EventArgs e)
        {
            moreContainer.IsVisible = false;
        }

        private void OnCallClicked(object sender, EventArgs e)
        {
            doCall(false);
        }

        private void OnSMSClicked(object sender, EventArgs e)
        {
            // The bare number is used as both the address and the title.
            if (phoneNumber.Length > 0)
            {
                Page messagePage = new LinphoneXamarin.components.Messages(phoneNumber.ToString(), phoneNumber.ToString(), ChatType.SMS);
                Navigation.PushAsync(messagePage);
               
            }
        }

        private void OnWhatsappClicked(object sender, EventArgs e)
        {
            if (phoneNumber.Length > 0)
            {
                Page messagePage = new LinphoneXamarin.components.Messages(phoneNumber.ToString(), phoneNumber.ToString(), ChatType.WHATSAPP);
                Navigation.PushAsync(messagePage);
            }
        }

        private void OnVideoCallClicked(object sender, EventArgs e)
        {
            doCall(true);
        }

        private void doCall(Boolean isVideo)
        {
            if(phoneNumber.ToString().Length>0)
            {
                // If no contact matches the alias, the call goes out with empty user and display
                // names.
                var c = ContactService.Instance.getContactByAlias(phoneNumber.ToString());
                CallService.Instance.callAsync(phoneNumber.ToString(), c != null?c.userName:"", isVideo, c != null ? c.displayName : "", false);
                onClearAll();
            }
        }
        private void configButtons()
        {
            var shared = SharedData.Instance;
            smsBtn.IsEnabled = shared.smsSendAllowed;
            smsBtn.Opacity = smsBtn.IsEnabled ? 1.0 : 0.5;
            whatsappBtn.IsEnabled = shared.whatsappAllowed;
            whatsappBtn.Opacity = whatsappBtn.IsEnabled ? 1.0 : 0.5;
            // Passing null for both arguments is enough here, because closeMore only hides the
            // more container.
            closeMore(null, null);
        }

        private void clear(object sender, EventArgs e)
        {

            // Longer numbers lose their last character, so "123" becomes "12". At length one or
            // zero the full clear runs instead, which also hides the clear button and vibrates.
            if (phoneNumber.Length > 1 )
            {
                phoneNumber = phoneNumber.Remove(phoneNumber.Length - 1,1);
                search.alias = this.phoneNumber.ToString();
                inumber.Text = this.phoneNumber.ToString();
            }
            else
            {
                onClearAll();
            }
        }
    }
}
