/*
 * Drives the in-call screen: it shows who is on the line, the call state and the actions that fit
 * that state, and forwards button taps to the shared CallService singleton. While the page is on
 * screen it registers itself as the call, conference, video, audio, login and info listener; it
 * clears most of these again when it leaves. Callbacks from the call layer replace the local call
 * list on the main thread and then redraw the labels, the action bar and the images panel. The
 * first entry of the list is always read as the call that the labels and action bar describe.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Acr.UserDialogs;
using Android.Runtime;
using Linphone;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.styles;
using LinphoneXamarin.Util;
using Plugin.CurrentActivity;
using Plugin.Vibrate;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : GradientView,
        CallsListener,
        MyConferenceCallListener,
    UIVideoListener,
        MYAudioListener,
    ICollabAlertListener,
    LoginRegistrationListener, UIMessageListener
    {
        /// <summary>
        /// Singleton taken in the constructor; every action on this page goes through it.
        /// </summary>
        private CallService callService;
        /// <summary>
        /// Starts as the same list object as the service's myCalls and is replaced by whichever
        /// list a later callback passes in. Index 0 drives the labels, the binding context and the
        /// action bar.
        /// </summary>
        private List<MyCall> callsList;
        /// <summary>
        /// Contacts drawn by setConfImagePanel when it has more than one entry.
        /// </summary>
        private List<Contact> conferenceParticipates;
        private DateTime unixEpoch;
        private bool isLoadingConference = false;
        private CancellationTokenSource cancelToken;
        private string phoneNumber = "";

        /// <summary>
        /// Seeds conferenceParticipates with one blank contact, so its count starts at 1 and the
        /// participant-grid branch in setConfImagePanel needs at least one more entry before it
        /// runs.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            unixEpoch = new DateTime(1970, 1, 1);
            callService = CallService.Instance;
            callsList = callService.myCalls;
            conferenceParticipates = new List<Contact>();
            conferenceParticipates.Add(new Contact("", "", "", "", null, null, 0, ContactType.Unknown,Presence.NONE));
        }

        /// <summary>
        /// Hooks this page into the services each time it is shown and then redraws everything from
        /// callsList. Nothing in the constructor does this registration, so callbacks only reach
        /// the page while it is visible.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            addLog("OnAppearing callview page");
            FenlerenInfoService infoService = FenlerenInfoService.Instance;
            LoginService loginService = LoginService.Instance;
            loginService.loginRegistrationUiListener = this;

            // Any registration state other than AfterFenleren is treated as a lost login, and a
            // reconnect is started before the listeners are attached.
            if (loginService.registrationProcess.CurrentState !=
                MyRegistrationState.AfterFenleren)
            {
                onLoginFailedAsync(LoginError.Reconnect);
            }

            // The listeners are set before the redraws below, so a call change that arrives during
            // the redraw is still delivered to this page.
            callService.myConferenceCallListener = this;
            MyAudioManager.Instance._MYAudioListener = this;
            callService.uIVideoListener = this;
            callService.setCallsListener(this);
            callService.myAudioListener = this;
            // Fills the audio device picker and then reports the core's default output through
            // onAudioChanged.
            this.populateMediaDevice();
            SharedData.Instance.isCallView=true;
           
          
            
            
            // setActionsStatus runs first because it sets the BindingContext to the current call,
            // outside conference mode, before the labels and images are redrawn.
            this.setActionsStatus();
            this.updateCallTimer();
            this.updateInfoLbls();
            this.updateImagesPanel();

            infoService.uIInfoListener = this;
            // Only takes the alert listener when no other listener holds it; an existing listener
            // is left in place.
            if (infoService.collabAlertListener == null)
                infoService.collabAlertListener = this;
        }

        /// <summary>
        /// Detaches the listeners set in OnAppearing, stops the proximity sensor and deals with
        /// video before the page goes away. uIInfoListener is cleared here, but collabAlertListener
        /// is not.
        /// </summary>
        protected override void OnDisappearing()
        {
            addLog("OnDisappearing callview page");
            base.OnDisappearing();
            // Drops the binding to the MyCall so its changes no longer update this page's
            // controls.
            BindingContext = null;
            FenlerenInfoService infoService = FenlerenInfoService.Instance;
            infoService.uIInfoListener = null;
            callService.uIVideoListener = null;
            callService.myAudioListener = null;
            SharedData.Instance.isCallView=false;
            callService.myConferenceCallListener = null;
            MyAudioManager.Instance._MYAudioListener = null;
            stopProximity();
           
            // Example: when the first call is in StreamsRunning and isVideo is true,
            // OnVideoClicked is invoked with null arguments and the method returns, so removeVideo
            // below is not reached on this path.
            if (callsList != null && callsList.Count > 0 && callsList[0] != null  && callsList[0].state == Linphone.CallState.StreamsRunning && callsList[0].isVideo)
            {
                OnVideoClicked(null, null);
                return;
            }

            // The current Android activity is cast to VideoListener to remove the video view.
            VideoListener videoListener = CrossCurrentActivity.Current.Activity as VideoListener;
            videoListener.removeVideo();
        }
        
        /// <summary>
        /// Proximity handling lives in the current activity, which is reached through the
        /// MySensorListener interface.
        /// </summary>
        private void startProximity()
        {
            MySensorListener mySensorListener =
                CrossCurrentActivity.Current.Activity as MySensorListener;
            mySensorListener.startProximity();
        }

        private void stopProximity()
        {
            MySensorListener mySensorListener =
                CrossCurrentActivity.Current.Activity as MySensorListener;
            mySensorListener.stopProximity();
        }

        /// <summary>
        /// Builds the picker from the Linphone core's devices. Names come from the device type, so
        /// two devices of the same type give two identical entries.
        /// </summary>
        private void populateMediaDevice()
        {
            Core linphonecore = LinphoneBase.Instance.linphoneCore;
            addLog("populateMediaDevice()");
            List<string> deviceNames = new List<string>();
            foreach (AudioDevice audioDevice in linphonecore.AudioDevices)
            {
                // Every device that can play is listed, also one that records too (a headset).
                if ((audioDevice.Capabilities & AudioDeviceCapabilities.CapabilityPlay) != 0)
                {
                    deviceNames.Add(MyEnumHelper.getAudioDeviceTypeAsString(audioDevice.Type));
                }
            }

            audioDevicesList.ItemsSource = deviceNames;
            // Passes the type of the default output device to onAudioChanged so the picker's state
            // matches the core's current route.
            this.onAudioChanged(linphonecore.DefaultOutputAudioDevice.Type);
        }

        /// <summary>
        /// Updates the labels and the action bar but leaves the images panel as it is. The work is
        /// posted to the main thread because the list can arrive from another thread.
        /// </summary>
        public void onListUpdated(List<MyCall> list)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.callsList = list;
                this.updateInfoLbls();
                this.setActionsStatus();

            });
        }

        /// <summary>
        /// After a transfer the images panel and labels are rebuilt; the action bar is not
        /// refreshed here.
        /// </summary>
        public void onTransfered(List<MyCall> list)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                addLog("onTransfered");
                this.callsList = list;
                updateImagesPanel();
                this.updateInfoLbls();
            });
        }

        public void onBackClicked(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Only the labels change when a call is established.
        /// </summary>
        public void onEstablished(List<MyCall> list)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                addLog("onEstablished");
                this.callsList = list;
                this.updateInfoLbls();
            });
        }

        public void onDelivered(List<MyCall> list)
        {
            // Like the other callbacks, this one can come from an SDK thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                addLog("onDelivered");
                this.callsList = list;
                this.updateInfoLbls();
            });
        }

        /// <summary>
        /// Labels and images are redrawn on a current-call change. Any exception is caught and
        /// logged so it does not escape the main-thread callback.
        /// </summary>
        public void onCurrentCallChanged(List<MyCall> list)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                addLog("onCurrentCallChanged ");
                try
                {
                    this.callsList = list;
                    this.updateInfoLbls();
                    this.updateImagesPanel();
                }
                catch (Exception e)
                {
                    addLog(e.ToString());
                }
            });
        }
        /// <summary>
        /// Draws a single conference call. With more than one participant it lays out one circle
        /// per participant and stops after three; otherwise it shows one summary tile that counts
        /// callsList[0].conferenceParticipates.
        /// </summary>
        private void setConfImagePanel()
        {
            if (conferenceParticipates != null && conferenceParticipates.Count >1)
            {
                addLog($"conferenceParticipates length {conferenceParticipates.Count}");
                // Each participant gets 70 units of width; for 5 participants the panel asks for
                // 350.
                imagesPanel.WidthRequest = conferenceParticipates.Count * 70;
                for (int i = 0; i < conferenceParticipates.Count; i++)
                {
                    addLog("conferenceParticipates " + conferenceParticipates[i].displayName);
                    addLog($"conferenceParticipates index {i}");
                    // Example with 5 participants: indices 0, 1 and 2 get photos, then at i == 3 a
                    // frame labelled "+2" (5 − 3) is drawn and the method returns, so the rest are
                    // only counted. Tapping the label calls onConfPanelToggled.
                    if (i == 3)
                    {
                        var rectangle = new Image
                        {
                            HeightRequest = 80,
                            WidthRequest = 80,
                            Source = "confframe.png",
                        };
                        var mainRectBtn = new Label
                        {
                            Text = conferenceParticipates!=null?$"+{conferenceParticipates.Count - i}":"",
                            FontSize = 28,
                            TextColor = Color.White,
                            FontAttributes = FontAttributes.Bold,
                             
                            VerticalTextAlignment=TextAlignment.Center,
                            HorizontalTextAlignment=TextAlignment.Center
                        };


                        mainRectBtn.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(() => onConfPanelToggled(null, null)),
                        });
                        // The child sits in column i and spans two columns, from i to i + 2, in
                        // row 0.
                        imagesPanel.Children.Add(rectangle, i, i + 2, 0, 1);
                        imagesPanel.Children.Add(mainRectBtn, i, i + 2, 0, 1);

                        // Returning here ends both the loop and the method, so the summary tile
                        // below is not drawn.
                        return;
                    }
                    else
                    {
                        var contacImage = new ImageCircle.Forms.Plugin.Abstractions.CircleImage()
                        {
                            Source = conferenceParticipates[i].image,
                            WidthRequest = 80,
                            HeightRequest = 80,
                            BorderColor = Color.FromHex("#142665"),
                            BorderThickness = 1,
                            Margin = 8
                        };

                        imagesPanel.Children.Add(contacImage, i, i + 2, 0, 1);
                    
                        // Names longer than six characters are cut to six and followed by "..":
                        // "abcdefgh" becomes "abcdef..".
                        var nameLabel = new Label
                        {
                            Text = conferenceParticipates[i].displayName.Length > 6
                                ? conferenceParticipates[i].displayName.Substring(0, 6) + ".."
                                : conferenceParticipates[i].displayName,
                            FontSize = 12,
                            TextColor = Color.White,
                            VerticalOptions = LayoutOptions.End,
                            HorizontalOptions = LayoutOptions.Center
                        };
                        imagesPanel.Children.Add(nameLabel, i, i + 2, 0, 1);
                    }
                }

                return;
            }
            
            // Reached when conferenceParticipates holds one entry or none, for example with only
            // the blank seed contact from the constructor.
            var summaryFrame = new Image
            {
                HeightRequest = 100,
                WidthRequest = 100,
                Source = "confframe.png",
                
            };


            // The text shows the localized "conference" resource and, on the next line, the
            // participant count of the first call. It is empty when that call has no participant
            // list.
            var summaryLabel = new Label
            {
                Text = callsList[0].conferenceParticipates!=null?$"{(string)Application.Current.Resources["conference"]}\n{callsList[0].conferenceParticipates.Count}":"",
                FontSize = 14,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment=TextAlignment.Center,
                HorizontalTextAlignment=TextAlignment.Center
            };


            summaryLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => onConfPanelToggled(null, null)),
            });
            imagesPanel.Children.Add(summaryFrame, 0,0);
            imagesPanel.Children.Add(summaryLabel, 0,0);

        }
        
        /// <summary>
        /// Used when exactly one call is present and it is not a conference: one 90×90 photo in
        /// cell 0,0.
        /// </summary>
        private void setSingleImagePanel()
        {
            //call is not in conference
            var contacImage = new ImageCircle.Forms.Plugin.Abstractions.CircleImage()
            {
                Source = callsList[0].image,
                WidthRequest = 90,
                HeightRequest = 90,
            };
            imagesPanel.Children.Add(contacImage,0,0);
        }

        /// <summary>
        /// Lays out one column pair per call with a photo, a state icon and a short name. For
        /// example, 3 calls ask for a width of 210.
        /// </summary>
        private void setMuliImagePanel()
        {
            imagesPanel.WidthRequest = callsList.Count * 70;
            // Calls are added from the last to the first, but each one is still placed at its own
            // column i, so the order only affects the order of the children.
            for (int i = callsList.Count - 1; i >= 0; i--)
            {
                var contacImage = new ImageCircle.Forms.Plugin.Abstractions.CircleImage()
                {
                    WidthRequest = 80,
                    HeightRequest = 80,
                    BorderColor = Color.FromHex("#142665"),
                    BorderThickness = 1,
                    Margin = 8
                };

                if (callsList[i].isInConference)
                {
                    contacImage.Source = "confframe.png";
                }
                else
                {
                    contacImage.Source = callsList[i].image;
                }

                if (!callsList[i].isCurrentCall)
                {
                    // The index is stored on the view and read when the tap fires, so the tap
                    // swaps to the call at that index in the list as it was built. The current
                    // call gets no swap tap.
                    contacImage.TabIndex = i;
                    contacImage.GestureRecognizers.Add(
                        new TapGestureRecognizer
                        {
                            Command = new Command(() => onSwap(contacImage.TabIndex))
                        });
                }

                // Only the current call, when it is a conference, opens the conference panel on a
                // tap.
                if (callsList[i].isCurrentCall && callsList[i].isInConference)
                {
                    contacImage.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() => onConfPanelToggled(null, null))
                    });
                }


                imagesPanel.Children.Add(contacImage, i, i + 2, 0, 1);

                var stateIcon = new Image();
                // Resuming shares the running-call icon with StreamsRunning. Any other state gets
                // an empty source, so no icon shows.
                switch (callsList[i].state)
                {
                    case Linphone.CallState.StreamsRunning:
                        stateIcon.Source = "current_call.png";
                        break;
                    case Linphone.CallState.Paused:
                        stateIcon.Source = "hold_dark.png";
                        break;
                    case Linphone.CallState.Resuming:
                        stateIcon.Source = "current_call.png";
                        break;
                    default:
                        stateIcon.Source = "";
                        break;
                }

                stateIcon.HeightRequest = 20;
                stateIcon.WidthRequest = 20;
                stateIcon.VerticalOptions = LayoutOptions.Start;
                stateIcon.HorizontalOptions = LayoutOptions.Center;
                imagesPanel.Children.Add(stateIcon, i, i + 2, 0, 1);

                // Conference calls show the localized "conference" resource; other calls use the
                // same six-character cut as above. The current call is white and the others
                // WhiteSmoke.
                var nameLabel = new Label
                {
                    Text = callsList[i].isInConference
                        ? (string)Application.Current.Resources["conference"]
                        : callsList[i].name.Length > 6
                            ? callsList[i].name.Substring(0, 6) + ".."
                            : callsList[i].name,
                    FontSize = 12,
                    TextColor = callsList[i].isCurrentCall ? Color.White : Color.WhiteSmoke,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Center,
                };
                imagesPanel.Children.Add(nameLabel, i, i + 2, 0, 1);
            }
        }
        /// <summary>
        /// Clears the panel and picks a layout from the call count: 0 leaves it empty, 1 uses the
        /// conference or single layout, and 2 or more use the multi layout. Exceptions are logged,
        /// not thrown.
        /// </summary>
        private void updateImagesPanel()
        {
            try
            {
                addLog( "updateImagesPanel()");
                imagesPanel.Children.Clear();
                // This if has no braces, so the else below belongs to the inner Count == 1 test
                // and only runs when the list holds two or more calls.
                if(callsList!=null && callsList.Count>0 )
                if (callsList.Count == 1)
                {
                    if (callsList[0].isInConference)
                    {
                        setConfImagePanel();
                    }
                    else
                    {
                        setSingleImagePanel();
                    }
                }
                else
                {
                    setMuliImagePanel();
                }
            }
            catch (Exception exception)
            {
                addLog(exception.ToString());
            }
        }

        /// <summary>
        /// Writes the state, name and alias of the first call. It leaves the labels as they are
        /// while that call is a pending incoming one.
        /// </summary>
        private void updateInfoLbls()
        {
            if (callsList != null && callsList.Count > 0 && callsList[0] != null)
            {
                if (callsList[0].isPendingIncoming)
                {
                    return;
                }
                if (callsList[0].isInConference)
                {
                    statelbl.Text = "";
                    namelbl.Text = "";
                    aliaslbl.Text = "";
                }
                else
                {
                    // While another call exists and the first one is still ringing in, the labels
                    // keep showing the previous call.
                    if (callsList.Count > 1 && callsList[0].state == Linphone.CallState.IncomingReceived)
                        return;

                    statelbl.Text =
                        MyEnumHelper.Instance.getCallStateAsString(callsList[0].state);
                    // A held call shows the localized "held" text in place of the state name.
                    if (callsList[0].isHeld)
                    {
                        statelbl.Text = (string)Application.Current.Resources["held"];
                    }
                    namelbl.Text = callsList[0].name;
                    aliaslbl.Text = callsList[0].alias;
                }
            }
        }

        /// <summary>
        /// Chooses the action-bar mode from the first call's state. Conference mode is handled
        /// first and returns before the BindingContext is changed.
        /// </summary>
        private void setActionsStatus()
        {
            if (callsList != null && callsList.Count > 0 && callsList[0] != null)
            {
                // A conference keeps whatever BindingContext was set before.
                if (callsList[0].isInConference)
                {
                    setconferenceMode();
                    componentVisibiltyHandler(ActionBarComponent.Conference);
                    return;
                }
                
                // Bindings in the page now follow the first call's MyCall object.
                this.BindingContext = callsList[0];
                switch (callsList[0].state)
                {
                    case Linphone.CallState.StreamsRunning:
                    case Linphone.CallState.Paused:
                    case Linphone.CallState.PausedByRemote:
                        setStreamMode();
                        componentVisibiltyHandler(ActionBarComponent.Default);
                        break;
                    case Linphone.CallState.OutgoingEarlyMedia:
                    case Linphone.CallState.OutgoingProgress:
                    case Linphone.CallState.OutgoingRinging:
                        setOutgoingMode();
                        componentVisibiltyHandler(ActionBarComponent.Default);
                        break;
                    case Linphone.CallState.IncomingReceived:
                    case Linphone.CallState.IncomingEarlyMedia:
                        setAnswerMode();
                        componentVisibiltyHandler(ActionBarComponent.Default);
                        break;
                    // Other states, for example an ended call, leave the mode and visibility
                    // unchanged.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Answers audio-only (false) and vibrates as tap feedback.
        /// </summary>
        private void OnAnswerClicked(object sender, System.EventArgs e)
        {
            addLog("OnAnswerClicked");
            callService.answerCall(false);
            CrossVibrate.Current.Vibration();
        }

        private void OnAnswerTerminateClicked(object sender, System.EventArgs e)
        {
            try
            {
                addLog("OnAnswerTerminateClicked");
                // The flag is set before answering, so CallService reads it while it handles the
                // answer.
                callService.isAnswerAndEnd = true;
                callService.answerCall(false);
                if (callsList.Count > 1)
                {
                    // When a second call is listed, the call at index 1 is ended by its call id.
                    // Any exception is caught and logged.
                    callService.terminateCallByCallID(callsList[1].callid);
                }
            }
            catch (Exception exception)
            {
                addLog(exception.ToString());
            }
        }

        /// <summary>
        /// Same as OnAnswerClicked but answers with video (true).
        /// </summary>
        private void OnVideoAnswerClicked(object sender, System.EventArgs e)
        {
            callService.answerCall(true);
            CrossVibrate.Current.Vibration();
        }
        /// <summary>
        /// Each tap flips the visibility of the extra-actions container.
        /// </summary>
        private void OnMoreClicked(object sender, System.EventArgs e)
        {
            moreContainer.IsVisible = !moreContainer.IsVisible;
        }

        private void OnTerminateClicked(object sender, System.EventArgs e)
        {
            addLog("OnTerminateClicked()");
            callService.terminateCall();
            CrossVibrate.Current.Vibration();
        }

        /// <summary>
        /// Sets which part of the action area shows; the work is posted to the main thread.
        /// </summary>
        private void componentVisibiltyHandler(ActionBarComponent actionBarComponent)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (actionBarComponent)
                {
                    case ActionBarComponent.DialPad:
                        // DialPad flips the dial pad and sets the control grid to the opposite, so
                        // a second press brings the controls back.
                        dialPad.IsVisible = !dialPad.IsVisible;
                        controlGrid.IsVisible = !dialPad.IsVisible;
                        break;
                    // Conference keeps the conference panel's visibility as it is and only
                    // restores the controls.
                    case ActionBarComponent.Conference:
                        controlGrid.IsVisible = true;
                        dialPad.IsVisible = false;
                        break;
                    // Default and every other value close the conference panel and the dial pad
                    // and show the controls.
                    default:
                        confPanel.IsVisible = false;
                        dialPad.IsVisible = false;
                        controlGrid.IsVisible = true;
                        break;
                }
            });
        }

        /// <summary>
        /// Handles a tap in the transfer list by transferring to the tapped call unless it is the
        /// current one; the controls are restored in both cases.
        /// </summary>
        private void onDoTransfer(object sender, ItemTappedEventArgs e)
        {
            MyCall myCall = e.Item as MyCall;
            if (!myCall.isCurrentCall)
            {
                callService.transfer(myCall);
            }

            // Hides the dial pad and conference panel after the tap, whether or not a transfer
            // happened.
            componentVisibiltyHandler(ActionBarComponent.Default);
        }


    }
}
