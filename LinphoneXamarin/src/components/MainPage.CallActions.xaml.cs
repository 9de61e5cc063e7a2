/*
 * Code-behind for the in-call screen's action bar. Button handlers ask the call service to merge,
 * transfer, swap, hold, mute, send DTMF or toggle video. The setAnswerMode, setStreamMode,
 * setOutgoingMode and setconferenceMode methods each clear controlGrid and re-add the controls for
 * one call phase. Listener callbacks report conference, audio route, mute, login, failure and
 * collaboration events and update labels and icons. Most of this reads callsList[0] as the call
 * the controls act on. Other shared state includes isLoadingConference (set here and cleared by
 * onConferenceEstablished or a watchdog), phoneNumber for the dial-pad display, and cancelToken,
 * shared by the collaboration dialogs and CancelCollabAlert.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using Xamarin.Forms;

using System.Threading;
using System.Threading.Tasks;
using LinphoneXamarin.styles;
using Xamarin.Essentials;
using LinphoneXamarin.Services;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Linphone;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Contact = LinphoneXamarin.Entities.Contact;

namespace LinphoneXamarin.components
{
    public partial class MainPage : GradientView, CallsListener, MyConferenceCallListener, UIVideoListener, MYAudioListener, ICollabAlertListener, LoginRegistrationListener, UIMessageListener
    {
        /// <summary>
        /// Requests a conference only when at least two calls exist. While a request is
        /// outstanding, a second tap does nothing; onConferenceEstablished or the 10-second
        /// watchdog below clears the flag.
        /// </summary>
        void onConferenceClicked(object sender, EventArgs e)
        {
            moreContainer.IsVisible = false;

            if (callsList.Count > 1)//prevent error call when one of the participates droped
            {
                if (!isLoadingConference)
                {
                    statelbl.Text = "Loading Conference";
                    isLoadingConference = true;
                    // The merge completes asynchronously: success comes back through
                    // onConferenceEstablished, which clears isLoadingConference, so the watchdog
                    // then finds the flag false and does nothing.
                    callService.CreateConference();

                    // The watchdog sleeps on a background thread, not the UI thread, and then
                    // checks whether the conference has arrived.
                    Task task = new Task(() =>
                    {
                        Thread.Sleep(10000);

                        if (isLoadingConference)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Rechecked on the UI thread because calls may have dropped during
                                // the wait. The flag is cleared either way, so a later conference
                                // tap tries again.
                                isLoadingConference = false;
                                if (callsList.Count > 1)
                                {
                                    statelbl.Text = "conference Can't Initiate";

                                    // On a failed attempt, the first call is marked as not in
                                    // conference, and the action bar returns to its default
                                    // layout.
                                    callsList[0].isInConference = false;
                                    componentVisibiltyHandler(ActionBarComponent.Default);
                                }
                            });
                        }
                    });
                    // A Task built with its constructor runs only once Start is called; without it
                    // the watchdog never fires.
                    task.Start();
                }
                else { return; }
            }
            else
            {
                // With one call or none, no conference is requested; the case is only written to
                // the log.
                addLog("conference button should not appear when call list length is " + callsList.Count);
            }
        }

        void onTransfer(object sender, EventArgs e)
        {
            moreContainer.IsVisible = false;
            // Find returns the first call that is not current. With a single call there is none,
            // and the tap does nothing beyond closing the menu.
            MyCall secCall = callsList.Find(c => c.isCurrentCall == false);
            if (secCall != null)
                callService.transfer(secCall);
        }

        void onSwap(object sender, EventArgs e)
        {
            moreContainer.IsVisible = false;
            callService.switchCurrentCall();
        }

        /// <summary>
        /// Switches calls by position in callsList. An index outside the list throws, and the error
        /// is caught and logged, so the current call stays as it was while the menu is already
        /// hidden.
        /// </summary>
        void onSwap(int index)
        {
            try
            {
                addLog(String.Format("tabIndex is: {0}", index));
                moreContainer.IsVisible = false;
                callService.switchCurrentCallByCallid(callsList[index].callid);
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
        }

        void OnVideoClicked(object sender, EventArgs e)
        {
            moreContainer.IsVisible = false;
            // With active video, a tap always turns video off and drops any pending request.
            if (callsList[0].isVideo)
            {
                callsList[0].isPendingVideo = false;
                callService.OnVideoClicked(false);
            }
            else
            {
                // Without active video, each tap flips the pending request, and the service is
                // asked for video when one is now pending and for none when it was cancelled.
                callsList[0].isPendingVideo = !callsList[0].isPendingVideo;
                callService.OnVideoClicked(callsList[0].isPendingVideo);
            }
            // The icon reads the flags set just above, so this refresh must come after them.
            setVideoColor();
        }

        void onMute(object sender, EventArgs e)
        {
            callService.onMuteToggle();
        }

        private void OnCollaborationClicked(object sender, EventArgs e)
        {
            FenlerenInfoService fenlerenInfo = FenlerenInfoService.Instance;
            var collaborationType = "CALL";
            // Needs at least one entry in callsList, because the collaboration is tied to the
            // first call's id, under the type "CALL".
            fenlerenInfo.startCollaboration(collaborationType, null, callsList[0].callid);
        }

        void OnHoldClicked(object sender, EventArgs e)
        {
            callService.toggleHold();
        }

        void setMuteColor(bool isMute)
        {
            // Called from setStreamMode with the first call's flag and from onMuteChanged with the
            // service's reported state.
            muteBtn.Source = isMute ? "mute_active.png" : "mute.png";
        }

        void setVideoColor()
        {
            // A change that comes after the last call is gone finds an empty list and does nothing.
            if (callsList != null && callsList.Count > 0 && callsList[0] != null)
            {
                // Three icon states: active video shows the active icon with the "video" label, a
                // pending request shows the active icon with the "pending" label, and otherwise
                // the plain icon with "video".
                if (callsList[0].isVideo)
                {
                    video.Source = "video_active.png";
                    videoLbl.Text = (string)Application.Current.Resources["video"];
                }
                else if (callsList[0].isPendingVideo)
                {
                    video.Source = "video_active.png";
                    videoLbl.Text = (string)Application.Current.Resources["pending"];
                }
                else
                {
                    video.Source = "video.png";
                    videoLbl.Text = (string)Application.Current.Resources["video"];
                }
            }
        }

        void setHoldColor()
        {
            if (callsList != null && callsList[0] != null)
            {
                // Only a local pause (Paused) lights the hold icon; PausedByRemote shows the plain
                // icon. With two or more calls, the image panel is refreshed as well.
                hold.Source = callsList[0].state == CallState.Paused ? "hold_active.png" : "hold.png";
                if (callsList.Count > 1)
                {
                    updateImagesPanel();
                }
            }
        }

        void onAddcall(object sender, EventArgs e)
        {
            // Leaves the call view to dial another call. Without a callViewInitiater, the
            // app-level goToRootPage is used; otherwise this page's own navigation stack is popped
            // to its root, without awaiting it.
            if (callService.callViewInitiater == null)
            {
                App mainApp = (App)Application.Current;
                mainApp.goToRootPage();
            }
            else
            {
                Navigation.PopToRootAsync();
            }
        }

        void onShowDialPad(object sender, EventArgs e)
        {
            componentVisibiltyHandler(ActionBarComponent.DialPad);
        }

        void onConfPanelToggled(object sender, EventArgs e)
        {
            confPanel.IsVisible = !confPanel.IsVisible;
        }

        void onCancelDialPad(object sender, EventArgs e)
        {
            componentVisibiltyHandler(ActionBarComponent.Default);
        }

        void onDialPadBtnClicked(object sender, EventArgs e)
        {
            // Assumes the handler is attached only to Button controls, since the cast throws for
            // any other sender.
            var button = (Button)sender;
            var number = button.Text;
            // The tone goes out at once, before the digit is added to the on-screen number.
            CallService.Instance.SendDtmf(number);

            if (phoneNumber.Length == 0)
            {
                phoneNumber = number;
            }
            else
            {
                // Appends at the end. For example, "12" and a press of "3" give "123", the same
                // result as the empty branch's plain assignment.
                phoneNumber = phoneNumber.Insert(phoneNumber.Length, number);
            }
            this.number.Text = phoneNumber;
        }

        void clear(object sender, EventArgs e)
        {
            // Removes the last character for display only, since any DTMF tone already sent stays
            // sent. On an empty number nothing happens, so Substring never receives -1.
            if (phoneNumber.Length > 0)
            {
                phoneNumber = phoneNumber.Substring(0, phoneNumber.Length - 1);
                number.Text = phoneNumber;
            }
        }

        void setAnswerMode()
        {
            try
            {
                // Clearing first keeps controls of the previous phase off the grid. Add(view,
                // column, row) places each control in one cell.
                controlGrid.Children.Clear();

                // The video-answer button appears only when the remote side asks for video.
                if (callsList[0].isRemotePendingVideo)
                {
                    controlGrid.Children.Add(videoAnswer, 1, 1);
                }

                Answer.Source = "answer.png";
                controlGrid.Children.Add(Answer, 0, 2);
                controlGrid.Children.Add(Terminate, 2, 2);

                // With a second call and neither call marked pending incoming, answering will hold
                // the other call (answerhold image), and an answer-and-terminate choice is added.
                if (callsList.Count > 1 && !callsList[0].isPendingIncoming && !callsList[1].isPendingIncoming)
                {
                    controlGrid.Children.Add(AnswerAndTerminate, 1, 2);
                    controlGrid.Children.Add(answerLbl, 0, 2);
                    controlGrid.Children.Add(endLbl, 1, 2);
                    Answer.Source = "answerhold.png";

                    Label pressLbl = new Label();
                    pressLbl.Text = "Incoming Call from " + callsList[0].alias;
                    pressLbl.TextColor = Color.White;
                    pressLbl.FontSize = 20;
                    pressLbl.HorizontalOptions = LayoutOptions.Center;
                    pressLbl.VerticalTextAlignment = TextAlignment.Center;
                    // This Add overload takes left, right, top and bottom, so the label spans
                    // columns 0 to 2 of row 0.
                    controlGrid.Children.Add(pressLbl, 0, 3, 0, 1);
                }
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
        }

        void setStreamMode()
        {
            try
            {
                // The icons are refreshed before they are placed, so they show the first call's
                // current video, hold and mute state.
                setVideoColor();
                setHoldColor();
                setMuteColor(callsList[0].isMute);
                controlGrid.Children.Clear();

                if (SharedData.Instance.isCollaborateAllowed)
                {
                    controlGrid.Children.Add(collaboration, 1, 0);
                    controlGrid.Children.Add(collaborationLbl, 1, 0);
                }

                controlGrid.Children.Add(muteBtn, 0, 1);
                controlGrid.Children.Add(mutelbl, 0, 1);
                controlGrid.Children.Add(addCall, 1, 1);
                controlGrid.Children.Add(addlbl, 1, 1);
                controlGrid.Children.Add(hold, 2, 1);
                controlGrid.Children.Add(holdlbl, 2, 1);

                // The bottom-right cell holds either "more" or video. Two established calls give
                // the "more" button; a second call still IncomingReceived, or a single call, gives
                // the video button.
                if (callsList.Count > 1 && callsList[1].state != CallState.IncomingReceived)
                {
                    controlGrid.Children.Add(moreBtn, 2, 2);
                    controlGrid.Children.Add(moreLbl, 2, 2);
                }
                else
                {
                    controlGrid.Children.Add(video, 2, 2);
                    controlGrid.Children.Add(videoLbl, 2, 2);
                }

                controlGrid.Children.Add(dialPadBtn, 0, 2);
                controlGrid.Children.Add(dialpadlbl, 0, 2);
                controlGrid.Children.Add(Terminate, 1, 2);
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
        }

        /// <summary>
        /// Each call starts its own 1-second tick. Returning true keeps it running; it stops,
        /// blanking the label, once isCallView is false or any exception is thrown. Video calls,
        /// and states other than StreamsRunning, PausedByRemote and Paused, skip the update but
        /// keep the timer alive.
        /// </summary>
        void updateCallTimer()
        {
            addLog("update time start");
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                try
                {
                    if (SharedData.Instance.isCallView)
                    {
                        if (callsList != null
                       && callsList.Count > 0
                      && callsList[0] != null
                      && !callsList[0].isVideo
                      )
                        {
                            if (callsList[0].state == CallState.StreamsRunning
                                || callsList[0].state == CallState.PausedByRemote
                                || callsList[0].state == CallState.Paused)
                            {
                                // A connectedTime of -1 means the call has not yet connected, so
                                // no time is shown.
                                if (callsList[0].connectedTime > -1)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // Checked again because the list may empty between the
                                        // tick and this main-thread run.
                                        if (callsList.Count > 0)
                                        {
                                            // Elapsed seconds since connection: seconds since unixEpoch
                                            // minus connectedTime, so connectedTime is on the same
                                            // clock as unixEpoch. A zero or negative result blanks the
                                            // label instead of showing 00:00:00.
                                            long time = (long)(DateTime.UtcNow - unixEpoch).TotalSeconds - callsList[0].connectedTime;
                                            if (time > 0)
                                            {
                                                timeLbl.Text = GetTime(time);
                                            }
                                            else
                                            {
                                                timeLbl.Text = "";
                                            }
                                        }
                                    });
                                }
                            }
                        }
                        return true;
                    }
                    else
                    {
                        addLog("update time finish");
                        timeLbl.Text = "";
                        return false;
                    }
                }
                catch (Exception e)
                {
                    addLog("update time finish");
                    timeLbl.Text = "";
                    return false;
                }
            });
        }

        string GetTime(long Time)
        {
            // Splits a count of seconds into two-digit fields. For example, 3725 gives sec 5, min
            // (3720/60)%60 = 2 and hours 3600/3600 = 1, so the result is "01:02:05".
            long hours = 0;
            long min = 0;
            long sec = 0;

            sec = Time % 60;
            min = ((Time - sec) / 60) % 60;
            hours = ((Time - (sec + (min * 60))) / 3600) % 60;

            return String.Format("{0:D2}:{1:D2}:{2:D2}", hours, min, sec);
        }

        void setOutgoingMode()
        {
            // An outgoing call gets only the dial pad and hang-up, plus transfer when another call
            // exists for onTransfer to target.
            controlGrid.Children.Clear();

            if (callsList.Count > 1)
            {
                controlGrid.Children.Add(transfer, 2, 2);
                controlGrid.Children.Add(transferlbl, 2, 2);
            }

            controlGrid.Children.Add(dialPadBtn, 0, 2);
            controlGrid.Children.Add(dialpadlbl, 0, 2);
            controlGrid.Children.Add(Terminate, 1, 2);
        }

        void setconferenceMode()
        {
            Console.WriteLine("dev110: setconferenceMode");
            // Same layout as stream mode, but without the video and collaboration controls. Once
            // placed, the participant list is rebuilt from the first call, and the call is flagged
            // as in conference, which needs a non-empty callsList.
            controlGrid.Children.Clear();
            controlGrid.Children.Add(muteBtn, 0, 1);
            controlGrid.Children.Add(mutelbl, 0, 1);
            controlGrid.Children.Add(addCall, 1, 1);
            controlGrid.Children.Add(addlbl, 1, 1);
            controlGrid.Children.Add(hold, 2, 1);
            controlGrid.Children.Add(holdlbl, 2, 1);
            controlGrid.Children.Add(dialPadBtn, 0, 2);
            controlGrid.Children.Add(dialpadlbl, 0, 2);
            controlGrid.Children.Add(Terminate, 1, 2);
            if (callsList.Count > 1)
            {
                controlGrid.Children.Add(moreBtn, 2, 2);
                controlGrid.Children.Add(moreLbl, 2, 2);
            }

            populateConferenceParticipates(callsList[0].conferenceParticipates);
            callsList[0].isInConference = true;
        }

        #region ConferenceListeners
        public void onConferenceEstablished(string conferenceCallId, List<string> oldCallIds, List<string> participate)
        {
            // Cleared first, so a watchdog waking later does not report failure.
            isLoadingConference = false;
            addLog("conference callId is: " + conferenceCallId);
            // This is filled from the SDK's list, then setconferenceMode fills it again from
            // callsList[0].conferenceParticipates. Both schedule a main-thread update, and the
            // later one sets the displayed list.
            populateConferenceParticipates(participate);
            setconferenceMode();
            componentVisibiltyHandler(ActionBarComponent.Conference);
            updateInfoLbls();
        }

        public void onParticipateDroped(string callId, string alias)
        {
            addLog("onParticipateDroped, alias is " + alias + ", callId is " + callId);
            // Drops are ignored unless the call id matches a call already flagged as in
            // conference.
            var conferenceCall = callsList.Find(c => c.isInConference && c.callid == callId);
            if (conferenceCall != null && conferenceCall.conferenceParticipates != null)
            {
                addLog("remove " + alias + " from participate list");
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Remove deletes only the first matching alias, and runs on the main thread
                    // before the list is redrawn.
                    conferenceCall.conferenceParticipates.Remove(alias);
                    populateConferenceParticipates(conferenceCall.conferenceParticipates);
                });
            }
        }
        #endregion

        private async void OnAnswerSwiped(object sender, SwipedEventArgs e)
        {
            // Only an upward swipe answers. The button is nudged 30 units up over 25 ms, then the
            // click handler runs with null arguments.
            if (e.Direction == SwipeDirection.Up)
            {
                await Answer.TranslateTo(0, -30, 25);
                OnAnswerClicked(null, null);
            }
        }

        //this function generate conference participates list. it uses both information from sdk and our servers
        //the list/map structure often changes when conference participate droped because SDK changes list. therefore populateConferenceParticipates called again with new data
        void populateConferenceParticipates(List<string> participate)
        {
            // A null list changes nothing, and the previous participant display stays.
            if (participate != null)
            {
                addLog(String.Format("populateConferenceParticipates, count is {0}", participate.Count));
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The header places the participant count between the "conference" and
                    // "participants" resource strings.
                    namelbl.Text = string.Format("{0} {1} {2}", (string)Application.Current.Resources["conference"], participate.Count, (string)Application.Current.Resources["participants"]);
                    ContactService contactService = ContactService.Instance;
                    // A fresh list is built on each run and then bound to ItemsSource. Each alias
                    // becomes an address-book contact when found, the user's own contact when it
                    // equals their primary alias, and otherwise a placeholder contact holding only
                    // the alias.
                    conferenceParticipates = new List<Contact>();
                    foreach (var par in participate)
                    {
                        var con = contactService.getContactByAlias(par);
                        if (con != null)
                        {
                            conferenceParticipates.Add(con);
                            addLog("participate " + par + " replaced with " + con.displayName);
                        }
                        else
                        {
                            var myCont = contactService.myContact;
                            if (myCont != null && myCont.primaryAlias.Equals(par))
                            {
                                conferenceParticipates.Add(myCont);
                            }
                            else
                            {
                                conferenceParticipates.Add(new Contact("", par, "", "", new List<string>(), new List<MySendRequestHelper.ExtNumber>(), 0, ContactType.Fenleren, Presence.NONE));
                            }
                        }
                    }
                    callsListView.ItemsSource = conferenceParticipates;
                    updateImagesPanel();
                });
            }
        }

        private void addLog(string message)
        {
            // Every message goes both to the debug file under the "call page" tag and to the
            // console.
            MyFileSystem.Instance.writeDebug(message, "call page");
            System.Console.WriteLine("dev156: " + message);
        }

        #region CallsListenerInterface
        public async Task onVideoStatusChangedAsync(bool isvideo)
        {
            // The isvideo argument is not used; the icon is refreshed from the first call's flags
            // instead.
            setVideoColor();
        }

        public void onAudioChanged(AudioDeviceType audioDeviceType)
        {
            addLog("onAudioChanged: " + audioDeviceType.ToString());
            switch (audioDeviceType)
            {
                // Sharing the earpiece case, any route not listed below shows the earpiece icon
                // and starts the proximity sensor. Speaker and Bluetooth routes stop it.
                case AudioDeviceType.Earpiece:
                default:
                    speakerBtn.Source = "hearpeace.png";
                    startProximity();
                    break;
                case AudioDeviceType.Speaker:
                    speakerBtn.Source = "speaker.png";
                    stopProximity();
                    break;
                case AudioDeviceType.Bluetooth:
                case AudioDeviceType.BluetoothA2DP:
                    speakerBtn.Source = "bluetooth.png";
                    stopProximity();
                    break;
            }
        }
        #endregion

        private void OnAudioTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item's text is converted to an audio state, then the picker closes by
            // toggling its visibility.
            MyAudioManager.Instance.setAudioState(MyEnumHelper.getMYAudioStateTypeFromString(e.Item.ToString()));
            onAudioToggled(null, null);
        }

        private void onAudioToggled(object sender, EventArgs e)
        {
            audioContainer.IsVisible = !audioContainer.IsVisible;
        }

        public void onBTConnectionFailed()
        {
            Console.WriteLine("dev428: onBTConnectionFailed");
        }

        #region ICollabAlertListener
        /// <summary>
        /// With isYesNo, plays a sound and shows a yes/no dialog whose cancelToken lets a later
        /// call without isYesNo, or CancelCollabAlert, dismiss it. A yes reports ACCEPTED and opens
        /// the link; a no reports REJECTED.
        /// </summary>
        public async Task DisplayCollabAlert(string title, string message, bool isYesNo, string link)
        {
            if (isYesNo)
            {
                cancelToken = new CancellationTokenSource();

                MyAudioManager.Instance.playFile("notification_sound.mp3");

                var isOpenCollabDialog = await UserDialogs.Instance.ConfirmAsync(message, title, (string)Application.Current.Resources["yes"], (string)Application.Current.Resources["no"], cancelToken: cancelToken.Token);
                if (isOpenCollabDialog)
                {
                    FenlerenInfoService.Instance.sendCollaborationOfferStatus("ACCEPTED");
                    // The status is sent before the browser opens, and the launch is not awaited.
                    // new Uri throws for a null or malformed link.
                    Browser.OpenAsync(new Uri(link), BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    FenlerenInfoService.Instance.sendCollaborationOfferStatus("REJECTED");
                }
            }
            else
            {
                // Shows nothing; it only cancels an open dialog, and the null check covers the
                // case where none was ever shown.
                cancelToken?.Cancel();
            }
        }

        public void onMuteChanged(bool isMute)
        {
            addLog(String.Format("onMuteChanged, isMute {0}", isMute));
            setMuteColor(isMute);
        }

        public void onCallReleased()
        {
            updateImagesPanel();
        }

        public async Task onLoginFailedAsync(LoginError loginError)
        {
            // The reconnect notice stays visible until onLoginSuccsses hides it.
            infoLbl.Text = (string)Application.Current.Resources["tryconnect"];
            infoLbl.IsVisible = true;
        }

        public void onLoginSuccsses()
        {
            infoLbl.IsVisible = false;
        }

        public void onLoginLevelUp(int precent, MyRegistrationState registrationState)
        {
        }

        public void onCallFailed(string reason)
        {
            // Shows the mapped reason for 3 seconds; the timer returns false, so it fires once.
            // The ?? covers a resource lookup that yields null.
            infoLbl.Text = getErrReason(reason) ?? "";
            infoLbl.IsVisible = true;
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                infoLbl.IsVisible = false;
                return false;
            });
        }

        private string getErrReason(string reason)
        {
            // Any reason not listed, null included, falls to the generic "call_failed" text.
            // "busy" is the only literal, unlocalized result.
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

        public void onInfoEvent(string title, string body, int duration, bool isCollab)
        {
            infoLbl.Text = title + " " + body;
            infoLbl.IsVisible = true;
            // Duration is in seconds, and the one-shot timer hides the label once it has passed.
            Device.StartTimer(TimeSpan.FromSeconds(duration), () =>
            {
                infoLbl.IsVisible = false;
                return false;
            });
        }

        public void setCollaborationMessage(string message)
        {
            infoLbl.Text = message ?? "";
            infoLbl.IsVisible = true;
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                infoLbl.IsVisible = false;
                return false;
            });
        }

        public async Task DisplayCollabAlert(string title, string message)
        {
            // Replaces any earlier token, so CancelCollabAlert reaches only the newest dialog.
            // Unlike the four-argument overload, no link is opened, and the status is always
            // reported.
            cancelToken = new CancellationTokenSource();
            MyAudioManager.Instance.playFile("notification_sound.mp3");

            var isOpenCollabDialog = await UserDialogs.Instance.ConfirmAsync(message, title, (string)Application.Current.Resources["yes"], (string)Application.Current.Resources["no"], cancelToken: cancelToken.Token);
            FenlerenInfoService.Instance.sendCollaborationOfferStatus(isOpenCollabDialog ? "ACCEPTED" : "REJECTED");
        }

        public void CancelCollabAlert()
        {
            // Does nothing when no dialog has been shown yet.
            cancelToken?.Cancel();
        }
        #endregion

        #region SimpleMessagingListener
        public void onAutoLoginRequest()
        {
        }
        #endregion
    }
}
