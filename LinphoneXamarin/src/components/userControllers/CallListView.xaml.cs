/*
 * Shows a call and connection status bar with two frames: baseFrame stays up for the call count or
 * connection state, and tempFrame shows short-lived error and info messages. The call, message and
 * login callbacks update it, and each UI change is queued with Device.BeginInvokeOnMainThread. The
 * constructor picks the starting state from the registration state. labelTag is shared by all
 * temporary messages so that only the newest message's timer hides tempFrame. Tapping the bar
 * opens MainPage once calls are known.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallListView : ContentView, CallsListener, UIMessageListener, LoginRegistrationListener
    {
        private LoginService loginService;
        private CallService callService;
        private MyFileSystem fileSystem;
        /// <summary>
        /// Last list handed to onListUpdated, read again by the tap handler and by onLoginSuccsses
        /// to redraw the bar.
        /// </summary>
        private List<MyCall> callsList = new List<MyCall>();

        /// <summary>
        /// Random tag of the newest temporary message; a timer hides tempFrame only while its own
        /// tag still matches, so an older timer leaves a newer message up.
        /// </summary>
        private int labelTag;

        public CallListView()
        {
            InitializeComponent();
            loginService = LoginService.Instance;
            callService = CallService.Instance;
            baseFrame.IsVisible = false;
            tempFrame.IsVisible = false;
            fileSystem = MyFileSystem.Instance;
            // Until registration has reached AfterFenleren, the bar starts in the reconnecting
            // state instead of showing calls.
            if (loginService.registrationProcess.CurrentState != MyRegistrationState.AfterFenleren)
                onLoginFailedAsync(LoginError.Reconnect);
            else
                onListUpdated(callService.myCalls);
            addLog("CallListView()");
        }

        ~CallListView()
        {
            addLog("~CallListView()");
        }

        public void onListUpdated(List<MyCall> list)
        {
            try
            {
                if (list == null) return;
                addLog($"calls list size is {list.Count}");
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Stored inside the main-thread action, so the tap handler sees the new list
                    // only after this action has run.
                    callsList = list;
                    baseFrame.BackgroundColor = Color.FromHex("#1AB800");
                    // The count picks the text: 0 hides the bar, 1 shows the tap-to-return text,
                    // more shows the count before the activeCalls resource, e.g. 3 gives "3"
                    // followed by that text.
                    switch (list.Count)
                    {
                        case 0:
                            baseFrame.IsVisible = false;
                            break;
                        case 1:
                            infoLabel.Text = (string)Application.Current.Resources["tapToReturnCall"];
                            baseFrame.IsVisible = true;
                            // A single call that has ended, failed or is still outgoing hides the
                            // bar; the return leaves only this lambda.
                            if (list[0] != null)
                                if (list[0].state == Linphone.CallState.Released
                                    || list[0].state == Linphone.CallState.End
                                    || list[0].state == Linphone.CallState.Error
                                    || list[0].state == Linphone.CallState.OutgoingProgress
                                    || list[0].state == Linphone.CallState.OutgoingInit)
                                {
                                    baseFrame.IsVisible = false;
                                    return;
                                }
                            break;
                        default:
                            infoLabel.Text = list.Count + (string)Application.Current.Resources["activeCalls"];
                            baseFrame.IsVisible = true;
                            break;

                    }
                });
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
        }

        public void onTransfered(List<MyCall> list){}

        private void onCallListTapped(object sender, EventArgs e)
        {
            // Navigation happens only when at least one call has been recorded.
            if (callsList != null && callsList.Count > 0)
                Navigation.PushAsync(new MainPage(), false);
        }

        public void onCallFailed(string reason)
        {
            addLog("onCallFailed "+ reason);
            Device.BeginInvokeOnMainThread(() =>
            {
                tempFrame.BackgroundColor = Color.Red;
                tempLabel.Text = getErrReason(reason);
                tempFrame.IsVisible = true;
                MyAudioManager.Instance.playErrorNotification();
                // The tag is drawn on the main thread when this action runs, so each message's
                // timer keeps its own tag.
                var tag = labelTag = new Random().Next();
                // Fires once after 4 seconds: it always stops the error sound, but hides the frame
                // only if no newer message has replaced the tag; returning false stops the timer
                // repeating.
                Device.StartTimer(TimeSpan.FromSeconds(4), () =>
                {
                    MyAudioManager.Instance.stopPlayer();
                    if (tag == labelTag)
                        tempFrame.IsVisible = false;
                    return false;
                });
            });
        }

        public void setCollaborationMessage(string message){}

        /// <summary>
        /// Turns a failure code into display text from the app resources; "busy" gets a fixed
        /// string and any unknown code falls back to call_failed.
        /// </summary>
        private string getErrReason(string reason)
        {
            switch (reason)
            {
                case "doNotDisturb":
                    return (string)Application.Current.Resources["doNotDisturb"];
                case "invalidNumberFormat":
                    return (string)Application.Current.Resources["invalid_number_format"];
                case "busy":
                    return "Busy";
                default:
                    return (string)Application.Current.Resources["call_failed"];
            }
        }


        public async Task onLoginFailedAsync(LoginError loginError)
        {
            // Checked on the caller's thread before dispatching: while baseFrame is visible, for
            // calls or an earlier connection message, the login state is not shown.
            if (baseFrame.IsVisible) return;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (loginError == LoginError.Reconnect)
                {
                    infoLabel.Text = (string)Application.Current.Resources["connecting"];
                    baseFrame.BackgroundColor = Color.Orange;
                }
                else
                {
                    infoLabel.Text = (string)Application.Current.Resources["tryconnect"];
                    baseFrame.BackgroundColor = Color.Red;
                }
                baseFrame.IsVisible = true;
            });
        }

        public void onLoginSuccsses()
        {
            // Hides the connection state, then replays the stored list so the call bar comes back
            // when calls exist.
            baseFrame.IsVisible = false;
            if (callsList != null && callsList.Count > 0)
                onListUpdated(callsList);
        }

        public void onLoginLevelUp(int precent, MyRegistrationState registrationState){}

        private void addLog(String message)
        {
            // Each log line goes to the debug file under the info_bar_component category and also
            // to the console.
            fileSystem.writeDebug(message, "info_bar_component");
            Console.WriteLine("devuser: " + message);
        }

        public void onEstablished(List<MyCall> list){}

        public void onCurrentCallChanged(List<MyCall> list){}

        public void onInfoEvent(String title, String body, int duration, bool isCollab)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    tempLabel.Text = title + " " + body;
                    tempFrame.BackgroundColor = Color.DarkBlue;
                    tempFrame.IsVisible = true;
                    var tag = labelTag = new Random().Next();
                    // The caller gives the duration in seconds; the same tag check as in
                    // onCallFailed applies, but no sound is stopped here.
                    Device.StartTimer(TimeSpan.FromSeconds(duration), () =>
                    {
                        if (tag == labelTag)
                            tempFrame.IsVisible = false;
                        return false;
                    });
                });
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
        }

        public void onCallReleased(){}

        public void onDelivered(List<MyCall> list){}

        public void onAutoLoginRequest(){}

        private enum LableType
        {
            DEFAULT,
            LOGIN,
            CALLS,
            ERROR,
            INFO,
            COLLAB,
        }
    }
}
