using System;
using System.Collections.Generic;
using Linphone;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The app's TR87 session with the PBX after login: a call to sip:tr87@&lt;pbx&gt; that carries
    /// INFO requests and their answers (matched by "id"), and a subscription to the "tr87" event
    /// whose NOTIFY bodies are dispatched by their "type" to eventHandlers. When the subscription
    /// is active the info process runs infoProcessSteps in order; each step calls
    /// infoProcess(Continue) when its work is done, and after the last one
    /// myInfoProccessListener.onInfoProccessFinished() is called. Area files add their handlers and
    /// steps in the register* partial methods. Everything runs on the main thread.
    /// </summary>
    public partial class FenlerenInfoService : MyInfoListener
    {
        private static FenlerenInfoService instance = null;
        private static readonly object padlock = new object();

        public static FenlerenInfoService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new FenlerenInfoService();
                    }
                    return instance;
                }
            }
        }

        public MyInfoProccessListener myInfoProccessListener;
        // The shown page's bar for messages from the PBX side (failed calls, info events).
        public UIMessageListener uIInfoListener;
        internal readonly Dictionary<string, Action<JObject>> eventHandlers = new Dictionary<string, Action<JObject>>();
        internal readonly List<Action> infoProcessSteps = new List<Action>();

        private readonly Dictionary<int, Action<JObject>> pendingResponses = new Dictionary<int, Action<JObject>>();
        private int lastRequestId;
        private Address tr87Address;
        private Call tr87Call;
        private bool isSessionConnected;
        private Event tr87Event;
        private int infoProcessStep;
        private MyInfoProcessState infoProcessState = MyInfoProcessState.Idle;

        partial void registerContactsHandlers();
        partial void registerCallLogsHandlers();
        partial void registerCallsHandlers();
        partial void registerCollaborationHandlers();
        partial void registerVoiceMailHandlers();

        private FenlerenInfoService()
        {
            // The account settings are read again after every login, so a start with saved
            // credentials gets them too.
            infoProcessSteps.Add(() => sendInfoRequest("loginInfo", null, response =>
            {
                if (isResponseOk(response))
                    LoginService.Instance.applyAccountSettings(response);
                infoProcess(MyInfoProcessCommands.Continue);
            }));
            registerContactsHandlers();
            registerCallLogsHandlers();
            registerCallsHandlers();
            registerCollaborationHandlers();
            registerVoiceMailHandlers();

            CoreListener listener = Factory.Instance.CreateCoreListener();
            listener.OnCallStateChanged = onCallStateChanged;
            listener.OnInfoReceived = (core, call, infoMessage) =>
            {
                if (call == tr87Call)
                    onInfoResponse(infoMessage);
            };
            listener.OnSubscriptionStateChanged = (core, ev, state) =>
            {
                if (ev != tr87Event)
                    return;
                if (state == SubscriptionState.Active)
                    onTr87subscribed();
                else if (state == SubscriptionState.Terminated || state == SubscriptionState.Error)
                    onTr87terminated();
            };
            listener.OnNotifyReceived = (core, ev, notifiedEvent, body) =>
            {
                if (ev == tr87Event && body != null)
                    onInfoSubscribeEvent(body.Utf8Text);
            };
            LinphoneBase.Instance.linphoneCore.AddListener(listener);
        }

        /// <summary>
        /// Opens the TR87 session with the PBX account saved at login, unless one is already open.
        /// The subscription follows when the call is connected.
        /// </summary>
        public void subscribetr87()
        {
            LoginInfo cardential = MyFileSystem.Instance.loadLoginCardential(CardentialState.Fenleren);
            if (tr87Call != null || cardential == null)
                return;
            addLog("subscribetr87()");
            Core core = LinphoneBase.Instance.linphoneCore;
            tr87Address = Factory.Instance.CreateAddress(LoginService.tr87Uri(cardential));
            isSessionConnected = false;
            tr87Call = core.InviteAddressWithParams(tr87Address, core.CreateCallParams(null));
        }

        private void onCallStateChanged(Core core, Call call, CallState state, string message)
        {
            if (call != tr87Call)
                return;
            if ((state == CallState.Connected || state == CallState.StreamsRunning) && !isSessionConnected)
            {
                isSessionConnected = true;
                tr87Event = core.Subscribe(tr87Address, "tr87", 3600, null);
            }
            else if (state == CallState.End || state == CallState.Error || state == CallState.Released)
            {
                onTr87terminated();
            }
        }

        /// <summary>
        /// Sends {"request":request,"id":n, ...fields} on the TR87 session; onResponse gets the whole
        /// answer with the same id on the main thread. Without a session the answer is "err":"BUSY".
        /// </summary>
        internal void sendInfoRequest(string request, JObject fields, Action<JObject> onResponse)
        {
            int id = ++lastRequestId;
            JObject body = new JObject { { "request", request }, { "id", id } };
            if (fields != null)
                body.Merge(fields);
            if (!isSessionConnected)
            {
                Device.BeginInvokeOnMainThread(() => onResponse?.Invoke(busyResponse(request, id)));
                return;
            }
            pendingResponses[id] = onResponse;
            sendInfo(tr87Call, body);
        }

        internal static void sendInfo(Call call, JObject body)
        {
            InfoMessage infoMessage = call.CreateInfoMessage();
            Content content = Factory.Instance.CreateContent();
            content.Type = "application";
            content.Subtype = "json";
            content.Utf8Text = body.ToString(Formatting.None);
            infoMessage.Content = content;
            call.SendInfoMessage(infoMessage);
        }

        /// <summary>
        /// Ends a TR87 call unless it has ended already.
        /// </summary>
        internal static void hangUp(Call call)
        {
            if (call != null && call.State != CallState.End && call.State != CallState.Released && call.State != CallState.Error)
                call.Terminate();
        }

        internal static JObject readInfo(InfoMessage infoMessage)
        {
            return JObject.Parse(infoMessage.Content.Utf8Text);
        }

        /// <summary>
        /// True when the answer has no "err"; otherwise the error is logged.
        /// </summary>
        internal bool isResponseOk(JObject response)
        {
            string err = (string)response["err"];
            if (err != null)
                addLog(response["response"] + " failed: " + err);
            return err == null;
        }

        private static JObject busyResponse(string request, int id)
        {
            return new JObject { { "response", request }, { "id", id }, { "err", "BUSY" } };
        }

        /// <summary>
        /// StartAll runs the first step, Continue the next one, Repeat the current one again, and
        /// Clear stops the process.
        /// </summary>
        internal void infoProcess(MyInfoProcessCommands command)
        {
            if (command == MyInfoProcessCommands.Clear)
            {
                infoProcessState = MyInfoProcessState.Idle;
                return;
            }
            if (command == MyInfoProcessCommands.StartAll)
            {
                infoProcessStep = 0;
                infoProcessState = MyInfoProcessState.Running;
            }
            else if (command == MyInfoProcessCommands.Continue)
            {
                infoProcessStep++;
            }
            if (infoProcessState != MyInfoProcessState.Running)
                return;
            if (infoProcessStep < infoProcessSteps.Count)
            {
                infoProcessSteps[infoProcessStep]();
                return;
            }
            addLog("info process finished");
            infoProcessState = MyInfoProcessState.Finished;
            myInfoProccessListener?.onInfoProccessFinished();
        }

        /// <summary>
        /// A request that is a step of the info process (isInfoProcess) goes on to the next step.
        /// </summary>
        internal void continueInfoProcess(bool isInfoProcess)
        {
            if (isInfoProcess)
                infoProcess(MyInfoProcessCommands.Continue);
        }

        public void onTr87subscribed()
        {
            addLog("onTr87subscribed()");
            infoProcess(MyInfoProcessCommands.StartAll);
        }

        /// <summary>
        /// Ends what is left of the session; requests still waiting are answered "BUSY".
        /// </summary>
        public void onTr87terminated()
        {
            addLog("onTr87terminated()");
            Call call = tr87Call;
            Event ev = tr87Event;
            tr87Call = null;
            tr87Event = null;
            isSessionConnected = false;
            infoProcess(MyInfoProcessCommands.Clear);
            hangUp(call);
            if (ev != null && ev.State != SubscriptionState.Terminated && ev.State != SubscriptionState.Error)
                ev.Terminate();
            List<KeyValuePair<int, Action<JObject>>> waiting = new List<KeyValuePair<int, Action<JObject>>>(pendingResponses);
            pendingResponses.Clear();
            foreach (var pending in waiting)
                pending.Value?.Invoke(busyResponse(null, pending.Key));
        }

        public void onInfoResponse(InfoMessage infoMessage)
        {
            try
            {
                onInfoSubscribeResponse(infoMessage.Content.Utf8Text);
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
        }

        public void onInfoSubscribeResponse(string infoMessage)
        {
            JObject response = JObject.Parse(infoMessage);
            int id = (int)response["id"];
            Action<JObject> onResponse;
            if (!pendingResponses.TryGetValue(id, out onResponse))
            {
                addLog("no request waits for response " + id);
                return;
            }
            pendingResponses.Remove(id);
            onResponse?.Invoke(response);
        }

        /// <summary>
        /// Every NOTIFY body goes to the handler registered for its "type".
        /// </summary>
        public void onInfoSubscribeEvent(string infoMessage)
        {
            try
            {
                JObject body = JObject.Parse(infoMessage);
                string type = (string)body["type"];
                Action<JObject> handler;
                if (type != null && eventHandlers.TryGetValue(type, out handler))
                    handler(body);
                else
                    addLog("no handler for event " + infoMessage);
            }
            catch (Exception e)
            {
                addLog(e.ToString());
            }
        }

        public void onInfoSubscribeMessage(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onFavPresenceSubscribeEvent(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onInfoFeatureButtonEvent(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onESFCommandEvent(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onStartCollaborationErr(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onOffercollaborationRequest(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onOffercollaborationStatus(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onCollaborationCancledResponse(string infoMessage) { onInfoSubscribeEvent(infoMessage); }
        public void onMYContactPresenceChanged(string info) { onInfoSubscribeEvent(info); }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "FenlerenInfoService");
        }
    }
}
