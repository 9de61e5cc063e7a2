/*
 * Keeps the user's calls in step with the Linphone core. myCalls is paired one-to-one with the
 * engine's Call objects through engineCalls. User actions look up the engine call of a MyCall,
 * mostly the one at index 0, and act on it. The core's state and transfer callbacks then create,
 * update, reorder or remove the MyCall entries. Every change ends in refresh, which recomputes
 * isCurrentCall, and in forEachListener, which tells the registered pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Linphone;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Newtonsoft.Json.Linq;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The user's calls over the engine's core: places, answers, holds, swaps, transfers and merges
    /// them and tells the pages. myCalls holds the call in focus first: a new call goes to the
    /// front, and so does the call brought forward by a swap. The TR87 session call (remote user
    /// "tr87") belongs to the login and is never one of these calls.
    /// </summary>
    public sealed class CallService
    {
        /// <summary>
        /// Lazily created singleton; padlock guards its creation so concurrent first reads of
        /// Instance build only one object.
        /// </summary>
        private static CallService instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Index 0 is the target of terminateCall, toggleHold, onMuteToggle, SendDtmf and
        /// OnVideoClicked; addMyCall and bringForward are what put a call there.
        /// </summary>
        public List<MyCall> myCalls = new List<MyCall>();
        /// <summary>
        /// Notified alongside callsListener, but skipped when both fields hold the same object, so
        /// a page registered twice hears each event once.
        /// </summary>
        public CallsListener componentCallsListener;
        public MYAudioListener myAudioListener;
        public MyConferenceCallListener myConferenceCallListener;
        public UIVideoListener uIVideoListener;
        public CallViewInitiater callViewInitiater;
        /// <summary>
        /// Set by answer-and-end: the call in progress is about to be ended, so answering does not
        /// put it on hold first. answerCall clears it.
        /// </summary>
        public bool isAnswerAndEnd;
        /// <summary>
        /// Set through setCallsListener; forEachListener notifies it first.
        /// </summary>
        private CallsListener callsListener;
        private Core core;
        /// <summary>
        /// Links each MyCall to its engine call; findMyCall scans it in reverse by value, and
        /// removeCall drops the entry together with the list entry.
        /// </summary>
        private readonly Dictionary<MyCall, Call> engineCalls = new Dictionary<MyCall, Call>();

        /// <summary>
        /// The core is read once here, so Instance must not be first used before LinphoneBase has
        /// created linphoneCore.
        /// </summary>
        private CallService()
        {
            core = LinphoneBase.Instance.linphoneCore;
            CoreListener listener = Factory.Instance.CreateCoreListener();
            listener.OnCallStateChanged = onCallStateChanged;
            listener.OnTransferStateChanged = onTransferStateChanged;
            core.AddListener(listener);
        }

        public static CallService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CallService();
                    }
                    return instance;
                }
            }
        }

        public void setCallsListener(CallsListener listener)
        {
            callsListener = listener;
        }

        /// <summary>
        /// Calls sip:number@domain of the registered account. displayName (else the contact's or
        /// the number) names the call; fromTelecom tells that Android's telecom service asked for it.
        /// </summary>
        public Task callAsync(string number, string userName, bool isVideo, string displayName, bool fromTelecom = false)
        {
            addLog($"callAsync {number}, video {isVideo}, from telecom {fromTelecom}");
            // Spaces and dashes are stripped and null becomes empty, e.g. "012 345-67" becomes
            // "01234567"; an empty result is rejected below.
            number = (number ?? "").Replace(" ", "").Replace("-", "");
            ProxyConfig account = core.DefaultProxyConfig;
            // Without a default account there is no domain to build the SIP address from, so the
            // call fails as an invalid number, as it does when InterpretUrl returns null.
            Address address = number.Length == 0 || account == null ? null
                : core.InterpretUrl("sip:" + number + "@" + account.Domain);
            if (address == null)
            {
                FenlerenInfoService.Instance.uIInfoListener?.onCallFailed("invalidNumberFormat");
                return Task.CompletedTask;
            }
            // Passing null excludes nothing, so any running or remotely paused call is paused
            // before the new invite goes out.
            holdCurrentCall(null);
            CallParams callParams = core.CreateCallParams(null);
            callParams.VideoEnabled = isVideo;
            Call call = core.InviteAddressWithParams(address, callParams);
            if (call == null)
            {
                FenlerenInfoService.Instance.uIInfoListener?.onCallFailed("");
                return Task.CompletedTask;
            }
            // Reuses the entry if onCallStateChanged already registered this engine call during
            // the invite, so the call is never listed twice.
            MyCall myCall = findMyCall(call) ?? addMyCall(call);
            if (!String.IsNullOrEmpty(displayName))
                myCall.name = displayName;
            if (myCall.image == null && !String.IsNullOrEmpty(userName))
                myCall.image = MyFileSystem.Instance.loadUserIdImage(userName);
            // Checked when the call reaches StreamsRunning: it forces onVideoChanged to run even
            // when the negotiated video matches isVideo, and that run clears it.
            myCall.isPendingVideo = isVideo;
            callViewInitiater?.onInitiateCallView();
            notifyCallsChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Answers the ringing call, holding the call in progress unless answer-and-end is under way.
        /// </summary>
        public void answerCall(bool video)
        {
            // Because new calls are inserted at the front, this picks the most recently added call
            // that is still ringing in.
            MyCall ringing = myCalls.Find(c => c.state == CallState.IncomingReceived || c.state == CallState.IncomingEarlyMedia);
            Call call = callOf(ringing);
            if (call == null)
                return;
            // holdCurrentCall already skips ringing calls; passing the ringing call excludes it
            // explicitly too.
            if (!isAnswerAndEnd)
                holdCurrentCall(call);
            // The flag is cleared only once a ringing call has been found; an early return leaves
            // it set.
            isAnswerAndEnd = false;
            CallParams callParams = core.CreateCallParams(call);
            callParams.VideoEnabled = video;
            call.AcceptWithParams(callParams);
            // Moves the answered call to the front and reports onCurrentCallChanged, so it becomes
            // the call in focus before the engine reports it running.
            bringForward(ringing);
        }

        public void terminateCall()
        {
            // With no calls FirstOrDefault yields null and terminate returns at once.
            terminate(myCalls.FirstOrDefault());
        }

        public void terminateCallByCallID(string callId)
        {
            terminate(myCalls.Find(c => c.callid == callId));
        }

        /// <summary>
        /// Hangs up the call, or declines it while it rings in.
        /// </summary>
        private void terminate(MyCall myCall)
        {
            if (myCall == null)
                return;
            addLog("terminate " + myCall.callid);
            Call call = callOf(myCall);
            // A MyCall with no engine call is dropped directly, with no failure reason.
            if (call == null)
                removeCall(myCall, null);
            else if (call.State == CallState.IncomingReceived || call.State == CallState.IncomingEarlyMedia)
                call.Decline(Reason.Declined);
            else
                call.Terminate();
        }

        public void toggleHold()
        {
            Call call = callOf(myCalls.FirstOrDefault());
            if (call == null)
                return;
            // Resuming first pauses whatever other call is running, so only one call streams at a
            // time.
            if (call.State == CallState.Paused)
            {
                holdCurrentCall(call);
                call.Resume();
            }
            else if (call.State == CallState.StreamsRunning || call.State == CallState.PausedByRemote)
            {
                call.Pause();
            }
        }

        public void onMuteToggle()
        {
            Call call = callOf(myCalls.FirstOrDefault());
            if (call == null)
                return;
            call.MicrophoneMuted = !call.MicrophoneMuted;
            // callOf returned a call, so the list is not empty and myCalls[0] is the entry whose
            // call was just toggled.
            myCalls[0].isMute = call.MicrophoneMuted;
            myAudioListener?.onMuteChanged(myCalls[0].isMute);
        }

        public void SendDtmf(string digits)
        {
            Call call = callOf(myCalls.FirstOrDefault());
            if (call == null)
                return;
            // Each character is sent as its own DTMF tone, in the order given.
            foreach (char digit in digits)
                call.SendDtmf(digit);
        }

        /// <summary>
        /// Hands the given call over to the party of the call in progress. A party that has
        /// answered gets an attended transfer; one still ringing is called from the handed-over
        /// call instead (blind transfer) and the user's ringing leg is dropped.
        /// </summary>
        public void transfer(MyCall myCall)
        {
            // The destination is the current call other than myCall, else the first other call in
            // focus order; e.g. with [A (current), B], transfer(B) picks A.
            MyCall destination = myCalls.Find(c => c != myCall && c.isCurrentCall) ?? myCalls.Find(c => c != myCall);
            Call transferred = callOf(myCall);
            Call target = callOf(destination);
            if (transferred == null || target == null)
                return;
            addLog($"transfer {myCall.alias} to {destination.alias}");
            // connectedTime is given a Unix time the first time the call reaches StreamsRunning,
            // so a value above -1 means the destination party has answered.
            if (destination.connectedTime > -1)
            {
                transferred.TransferToAnother(target);
            }
            else
            {
                // The address is cloned before Terminate so it stays valid after the target call
                // ends.
                Address address = target.RemoteAddress.Clone();
                target.Terminate();
                transferred.TransferTo(address);
            }
        }

        public void switchCurrentCall()
        {
            // Swaps with the call just behind focus; repeated swaps alternate between the front
            // two, e.g. [A,B,C] becomes [B,A,C], then [A,B,C] again.
            if (myCalls.Count > 1)
                switchTo(myCalls[1]);
        }

        public void switchCurrentCallByCallid(string callId)
        {
            MyCall myCall = myCalls.Find(c => c.callid == callId);
            if (myCall != null)
                switchTo(myCall);
        }

        /// <summary>
        /// Asks the PBX to merge all the user's calls into the call in focus. On success the other
        /// legs end and the call in focus becomes the conference; on failure nothing changes and
        /// the call screen gives up after its wait.
        /// </summary>
        public void CreateConference()
        {
            // A merge needs at least two calls.
            if (myCalls.Count < 2)
                return;
            MyCall conference = myCalls[0];
            // The ids are taken before the request, so they include the focus call's own id even
            // if the list changes while waiting.
            List<string> callIds = myCalls.Select(c => c.callid).ToList();
            Call call = callOf(conference);
            // A held focus call is resumed so the conference call is running when the PBX merges
            // into it.
            if (call != null && call.State == CallState.Paused)
                call.Resume();
            JObject fields = new JObject { ["callId"] = conference.callid, ["callIds"] = new JArray(callIds) };
            FenlerenInfoService.Instance.sendInfoRequest("conference", fields, response =>
            {
                if (!FenlerenInfoService.Instance.isResponseOk(response))
                    return;
                List<string> participants = response["participants"].ToObject<List<string>>();
                // The captured MyCall is updated even if it is no longer at the front when the
                // answer arrives.
                conference.isInConference = true;
                conference.conferenceParticipates = participants;
                myConferenceCallListener?.onConferenceEstablished(conference.callid, callIds, participants);
                notifyCallsChanged();
            });
        }

        /// <summary>
        /// The PBX's NOTIFY {"type":"CONFERENCE","callId":..,"alias":..} when a participant leaves.
        /// </summary>
        internal void onParticipantLeft(JObject body)
        {
            string callId = (string)body["callId"];
            string alias = (string)body["alias"];
            addLog($"participant {alias} left conference {callId}");
            // While a conference page listens, it owns the participant list; otherwise the alias
            // is removed from the stored list directly, and a missing call or list is ignored.
            if (myConferenceCallListener != null)
                myConferenceCallListener.onParticipateDroped(callId, alias);
            else
                myCalls.Find(c => c.callid == callId)?.conferenceParticipates?.Remove(alias);
        }

        /// <summary>
        /// Turns video on or off in the call in focus; when the other side has asked for video, this
        /// is the answer to that request.
        /// </summary>
        public void OnVideoClicked(bool video)
        {
            MyCall myCall = myCalls.FirstOrDefault();
            Call call = callOf(myCall);
            if (call == null)
                return;
            CallParams callParams = core.CreateCallParams(call);
            callParams.VideoEnabled = video;
            // UpdatedByRemote is the state kept by DeferUpdate in onCallStateChanged, so accepting
            // here answers the remote video request.
            if (call.State == CallState.UpdatedByRemote)
            {
                myCall.isRemotePendingVideo = false;
                call.AcceptUpdate(callParams);
            }
            else if (call.State == CallState.StreamsRunning)
            {
                // In any other state, such as paused or ringing, the click does nothing.
                call.Update(callParams);
            }
        }

        private void onCallStateChanged(Core lc, Call call, CallState state, string message)
        {
            if (call.RemoteAddress?.Username == "tr87")
                return;
            addLog($"call {call.CallLog.CallId} with {call.RemoteAddress?.Username}: {state} {message}");
            MyCall myCall = findMyCall(call);
            if (myCall != null)
            {
                // The id is refreshed because addMyCall stores "" when the log has no id yet.
                myCall.callid = call.CallLog.CallId ?? myCall.callid;
                if (myCall.alias != call.RemoteAddress.Username)
                {
                    // Another party is on this call now (a transfer).
                    Contact contact = ContactService.Instance.getContactByAlias(call.RemoteAddress.Username);
                    myCall.alias = call.RemoteAddress.Username;
                    myCall.name = contact?.displayName ?? call.RemoteAddress.DisplayName ?? myCall.alias;
                    myCall.image = contact?.image;
                    forEachListener(l => l.onTransfered(myCalls));
                }
                // A name that fell back to the alias is replaced once the remote display name is
                // known.
                if (myCall.name == myCall.alias && !String.IsNullOrEmpty(call.RemoteAddress.DisplayName))
                    myCall.name = call.RemoteAddress.DisplayName;
            }
            // End and Released both reach here; the first removes the MyCall, so the second finds
            // none and does nothing.
            if (state == CallState.Error || state == CallState.End || state == CallState.Released)
            {
                if (myCall != null)
                    removeCall(myCall, state == CallState.Error ? failReason(call.Reason) : null);
                return;
            }
            // A call first seen here, whether incoming or outgoing before callAsync registered it,
            // is added at the front.
            bool isNew = myCall == null;
            if (isNew)
                myCall = addMyCall(call);
            myCall.state = state;
            switch (state)
            {
                case CallState.IncomingReceived:
                    // Records whether the incoming offer carries video, so the ringing screen can
                    // offer a video answer.
                    myCall.isRemotePendingVideo = call.RemoteParams != null && call.RemoteParams.VideoEnabled;
                    break;
                case CallState.StreamsRunning:
                    // Read before it is set so that onEstablished fires only on the first
                    // StreamsRunning of a call, not after each resume.
                    bool connected = myCall.connectedTime > -1;
                    if (!connected)
                        myCall.connectedTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    myCall.isHeld = false;
                    myCall.isRemotePendingVideo = false;
                    bool video = call.CurrentParams.VideoEnabled;
                    // E.g. an outgoing video call that was negotiated without video has video
                    // false, isVideo false and isPendingVideo true, so onVideoChanged still runs
                    // and removes the video view.
                    if (video != myCall.isVideo || myCall.isPendingVideo)
                        onVideoChanged(myCall, call, video);
                    if (!connected)
                        forEachListener(l => l.onEstablished(myCalls));
                    break;
                case CallState.Paused:
                    myCall.isHeld = true;
                    break;
                case CallState.OutgoingRinging:
                    forEachListener(l => l.onDelivered(myCalls));
                    break;
                case CallState.UpdatedByRemote:
                    // A remote switch from audio to video waits for the user, whose answer comes
                    // through OnVideoClicked; any other update is accepted with the remote's video
                    // setting, including turning video off.
                    if (call.RemoteParams.VideoEnabled && !myCall.isVideo)
                    {
                        call.DeferUpdate();
                        myCall.isRemotePendingVideo = true;
                        ((App)Application.Current).displayRemoteVideoRequest();
                    }
                    else
                    {
                        CallParams callParams = core.CreateCallParams(call);
                        callParams.VideoEnabled = call.RemoteParams.VideoEnabled;
                        call.AcceptUpdate(callParams);
                    }
                    break;
            }
            // The call view is opened only for a call seen for the first time, not on each state
            // change.
            if (isNew)
                callViewInitiater?.onInitiateCallView();
            notifyCallsChanged();
        }

        private void onTransferStateChanged(Core lc, Call call, CallState state)
        {
            addLog($"transfer of {call.CallLog.CallId}: {state}");
            // Only a completed transfer is reported; the other transfer states are just logged.
            if (state == CallState.Connected)
                forEachListener(l => l.onTransfered(myCalls));
        }

        private void onVideoChanged(MyCall myCall, Call call, bool video)
        {
            myCall.isVideo = video;
            myCall.isPendingVideo = false;
            // The video surface is the current Android activity, used only when it implements
            // VideoListener.
            VideoListener videoListener = CrossCurrentActivity.Current.Activity as VideoListener;
            if (video)
                videoListener?.setVideo(call);
            else
                videoListener?.removeVideo();
            uIVideoListener?.onVideoStatusChangedAsync(video);
        }

        /// <summary>
        /// Removes an ended call. When a failed call was the last one, the call screen shows the
        /// failure for a few seconds before it closes, and the call bar shows it next.
        /// </summary>
        private void removeCall(MyCall myCall, string reason)
        {
            myCalls.Remove(myCall);
            engineCalls.Remove(myCall);
            // refresh runs before the listeners so isCurrentCall no longer points at the removed
            // call.
            refresh();
            forEachListener(l => l.onCallReleased());
            notifyCallsChanged();
            if (reason != null)
                FenlerenInfoService.Instance.uIInfoListener?.onCallFailed(reason);
            // Other calls remain, so the call view stays open.
            if (myCalls.Count > 0)
                return;
            if (reason == null)
            {
                // A normal hang-up of the last call closes the view at once.
                callViewInitiater?.onDestroyCallView();
                return;
            }
            // Returning false makes the timer fire once; the count is checked again because a new
            // call may have started during the three seconds.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                if (myCalls.Count == 0)
                    callViewInitiater?.onDestroyCallView();
                (componentCallsListener as UIMessageListener)?.onCallFailed(reason);
                return false;
            });
        }

        private string failReason(Reason reason)
        {
            // Busy and Declined both become "busy"; other reasons give the enum name, e.g.
            // Reason.NotFound gives "NotFound".
            switch (reason)
            {
                case Reason.Busy:
                case Reason.Declined:
                    return "busy";
                default:
                    return reason.ToString();
            }
        }

        private MyCall addMyCall(Call call)
        {
            string alias = call.RemoteAddress.Username;
            Contact contact = ContactService.Instance.getContactByAlias(alias);
            string name = contact?.displayName;
            // The name falls back from the contact's display name to the remote display name, then
            // to the user name itself.
            if (String.IsNullOrEmpty(name))
                name = String.IsNullOrEmpty(call.RemoteAddress.DisplayName) ? alias : call.RemoteAddress.DisplayName;
            MyCall myCall = new MyCall
            {
                callid = call.CallLog.CallId ?? "",
                alias = alias,
                name = name,
                image = contact?.image,
                state = call.State
            };
            // A new call takes focus in the list, though currentCall still skips it while it rings
            // in.
            myCalls.Insert(0, myCall);
            engineCalls[myCall] = call;
            refresh();
            return myCall;
        }

        private void switchTo(MyCall myCall)
        {
            Call call = callOf(myCall);
            if (call == null)
                return;
            // The target is excluded so it is not paused before it is resumed.
            holdCurrentCall(call);
            if (call.State == CallState.Paused)
                call.Resume();
            bringForward(myCall);
        }

        private void bringForward(MyCall myCall)
        {
            myCalls.Remove(myCall);
            myCalls.Insert(0, myCall);
            refresh();
            forEachListener(l => l.onCurrentCallChanged(myCalls));
        }

        /// <summary>
        /// Puts the running call, other than the one given, on hold.
        /// </summary>
        private void holdCurrentCall(Call except)
        {
            // Only a streaming or remotely paused call is paused; the except call is never
            // touched.
            Call current = currentCall();
            if (current != null && current != except
                && (current.State == CallState.StreamsRunning || current.State == CallState.PausedByRemote))
                current.Pause();
        }

        /// <summary>
        /// The call the user is in: the first in focus order that is not ringing in. A swap makes
        /// it current at once, before the engine has resumed it.
        /// </summary>
        private Call currentCall()
        {
            // Calls without an engine entry are skipped by the null check.
            return myCalls.Select(callOf).FirstOrDefault(c => c != null && c.State != CallState.IncomingReceived
                && c.State != CallState.IncomingEarlyMedia);
        }

        private void refresh()
        {
            Call current = currentCall();
            foreach (MyCall myCall in myCalls)
                myCall.isCurrentCall = current != null && callOf(myCall) == current;
        }

        private void notifyCallsChanged()
        {
            refresh();
            forEachListener(l => l.onListUpdated(myCalls));
        }

        private void forEachListener(Action<CallsListener> action)
        {
            if (callsListener != null)
                action(callsListener);
            // The reference check stops a listener held in both fields from hearing each event
            // twice.
            if (componentCallsListener != null && componentCallsListener != callsListener)
                action(componentCallsListener);
        }

        private Call callOf(MyCall myCall)
        {
            // A null MyCall or one without an entry gives null, so callers test only the result.
            return myCall != null && engineCalls.TryGetValue(myCall, out Call call) ? call : null;
        }

        private MyCall findMyCall(Call call)
        {
            // A linear scan by value; when nothing matches, the default pair's Key is null.
            return engineCalls.FirstOrDefault(e => e.Value == call).Key;
        }

        private void addLog(string message)
        {
            // Entries go to the debug log under the tag "CallService".
            MyFileSystem.Instance.writeDebug(message, "CallService");
        }
    }
}
