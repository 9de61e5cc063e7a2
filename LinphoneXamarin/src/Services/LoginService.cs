/*
 * Drives login as a state machine kept in RegistrationProcess.CurrentState. The engine events come
 * in through one core listener built in the constructor. That listener drops events for any
 * registration other than proxyConfig and any call other than tr87Call, and each handler checks
 * the current state before calling next, which runs exactly one step. setState raises stepNumber
 * and starts a timeout that fires only if no later step has happened by then. fail and start both
 * begin with clear, which removes the engine's accounts and the TR87 call.
 */
using System;
using System.Collections.Generic;
using Linphone;
using LinphoneXamarin.Entities;
using LinphoneXamarin.EsfUtil;
using LinphoneXamarin.Util;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace LinphoneXamarin.Services
{
    public class RegistrationProcess
    {
        /// <summary>
        /// Starts at BeforeTR87; only code in this assembly may set it, and in practice only
        /// setState does.
        /// </summary>
        public MyRegistrationState CurrentState { get; internal set; } = MyRegistrationState.BeforeTR87;
    }

    /// <summary>
    /// Logs in and keeps the PBX account registered. StartAll walks MyRegistrationState from
    /// BeforeTR87 to AfterFenleren: register the saved TR87 account, call sip:tr87@&lt;pbx&gt;, ask it
    /// for "loginInfo" (the PBX account), hang up, drop the TR87 account and register the PBX
    /// account. StartFenleren registers the saved PBX account straight away. Each step has
    /// STEP_TIMEOUT_SECONDS to finish. A registration the engine reports lost is registered again.
    /// Both listeners hear the progress, the failures and the success; everything runs on the
    /// main thread.
    /// </summary>
    public sealed class LoginService : LinphoneRegistrationListener, Tr87stateListener
    {
        private static LoginService instance = null;
        private static readonly object padlock = new object();

        public static LoginService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new LoginService();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Every state except BeforeTR87 and AfterFenleren must be left within this time, or the
        /// login fails with TimeOut.
        /// </summary>
        private const int STEP_TIMEOUT_SECONDS = 15;
        /// <summary>
        /// Sent as "id" with the "loginInfo" request; any reply with another or no id is ignored.
        /// </summary>
        private const int LOGIN_INFO_REQUEST_ID = 1;

        public RegistrationProcess registrationProcess = new RegistrationProcess();
        public LoginRegistrationListener loginRegistrationListener;
        public LoginRegistrationListener loginRegistrationUiListener;
        // Set when login details were just provided (scan or sign-up link): the Login page then
        // starts the login by itself.
        public bool autoRegister;

        /// <summary>
        /// The credentials of the current attempt, loaded by start.
        /// </summary>
        private LoginInfo account;
        /// <summary>
        /// Read by loginErrorOf to choose between ForcedStop and InvalidCardentials.
        /// </summary>
        private bool isSavedAccount;
        /// <summary>
        /// The account being registered now; registration events for any other config are ignored.
        /// </summary>
        private ProxyConfig proxyConfig;
        private Call tr87Call;
        /// <summary>
        /// Raised by each setState; a pending timeout compares it with its own captured value to
        /// know whether it is stale.
        /// </summary>
        private int stepNumber;

        private LoginService()
        {
            // The constructor adds its listener to the core, so LinphoneBase.init must have run
            // before Instance is first read.
            CoreListener listener = Factory.Instance.CreateCoreListener();
            listener.OnRegistrationStateChanged = (core, config, state, message) =>
            {
                // Reference comparison: after clear sets proxyConfig to null, late events from the
                // removed account are dropped.
                if (config == proxyConfig)
                    onLoginStatusChanged(state, message, config);
            };
            listener.OnCallStateChanged = (core, call, state, message) =>
            {
                if (call != tr87Call)
                    return;
                // Both Connected and StreamsRunning can arrive for one call; onTr87Invited
                // advances only in InviteTr87, so the second is ignored.
                if (state == CallState.Connected || state == CallState.StreamsRunning)
                    onTr87Invited();
                else if (state == CallState.End || state == CallState.Error || state == CallState.Released)
                    onTr87Ended();
            };
            listener.OnInfoReceived = (core, call, infoMessage) =>
            {
                if (call == tr87Call)
                    onTr87ConnectionInfoResponse(infoMessage);
            };
            LinphoneBase.Instance.linphoneCore.AddListener(listener);
        }

        public void saveTr87Cardential(LoginInfo loginInfo)
        {
            MyFileSystem.Instance.saveLoginCardential(loginInfo, CardentialState.TR87);
        }

        /// <summary>
        /// Login details from a sign-up link: saved like a scan, then the listeners are asked to
        /// log in with them.
        /// </summary>
        internal void requestAutoLogin(LoginInfo loginInfo)
        {
            autoRegister = true;
            saveTr87Cardential(loginInfo);
            notifyListeners(listener => listener.onAutoLoginRequest());
        }

        /// <summary>
        /// May be called from any thread; the work is done on the main thread.
        /// </summary>
        public void register(RegisterCommands command)
        {
            // Runs on the main thread, like the engine callbacks, so the state never changes on
            // two threads at once.
            Device.BeginInvokeOnMainThread(() =>
            {
                addLog("register(" + command + ") in state " + registrationProcess.CurrentState);
                // Any other command is only logged.
                if (command == RegisterCommands.StartAll)
                    start(MyRegistrationState.ConnectingTR87, CardentialState.TR87);
                else if (command == RegisterCommands.StartFenleren)
                    start(MyRegistrationState.ConnectingFenleren, CardentialState.Fenleren);
            });
        }

        private void start(MyRegistrationState state, CardentialState cardentialState)
        {
            // Clearing first removes the previous attempt's account and call before the new one is
            // added.
            clear();
            // The PBX account just taken from "loginInfo" is not a saved one yet.
            isSavedAccount = cardentialState == CardentialState.Fenleren
                && registrationProcess.CurrentState != MyRegistrationState.DisconnectingTR87;
            account = MyFileSystem.Instance.loadLoginCardential(cardentialState);
            // Fails before any state is set, so no step timeout is started.
            if (account == null || !new AppLinkHelper().isValid(account))
            {
                fail(LoginError.InvalidCardentials);
                return;
            }
            setState(state);
            // favoriteSipAdressIndex picks which of the account's addresses is used; it must be
            // within the list.
            SipAdress sip = account.sipAdresses[account.favoriteSipAdressIndex];
            Core core = LinphoneBase.Instance.linphoneCore;
            Factory factory = Factory.Instance;
            // The auth info is tied to the PBX host, so the engine offers it to that server.
            core.AddAuthInfo(factory.CreateAuthInfo(account.userName, null, account.password, null, null, sip.ip));
            proxyConfig = core.CreateProxyConfig();
            // Edit and Done bracket the changes to the new config.
            proxyConfig.Edit();
            proxyConfig.IdentityAddress = factory.CreateAddress("sip:" + account.userName + "@" + sip.ip);
            proxyConfig.ServerAddr = "sip:" + sip.ip + ":" + sip.port + ";transport=tcp";
            proxyConfig.RegisterEnabled = true;
            proxyConfig.Done();
            core.AddProxyConfig(proxyConfig);
            // After this the attempt waits for OnRegistrationStateChanged to report Ok, which
            // calls next.
            core.DefaultProxyConfig = proxyConfig;
        }

        /// <summary>
        /// Does the step that follows the current state, once that state's work is done.
        /// </summary>
        private void next()
        {
            // Each case sets the next state before acting, so callbacks the action triggers find
            // the state they expect; e.g. InviteTr87 is set before the call exists, and its
            // Connected event then passes onTr87Invited's check.
            switch (registrationProcess.CurrentState)
            {
                case MyRegistrationState.ConnectingTR87:
                    setState(MyRegistrationState.InviteTr87);
                    Core core = LinphoneBase.Instance.linphoneCore;
                    tr87Call = core.InviteAddressWithParams(Factory.Instance.CreateAddress(tr87Uri(account)), core.CreateCallParams(null));
                    break;
                case MyRegistrationState.InviteTr87:
                    setState(MyRegistrationState.gettingLoginInfo);
                    FenlerenInfoService.sendInfo(tr87Call, new JObject { { "request", "loginInfo" }, { "id", LOGIN_INFO_REQUEST_ID } });
                    break;
                case MyRegistrationState.gettingLoginInfo:
                    setState(MyRegistrationState.DisconnectingTR87);
                    // The reply has been handled; the call's End event then moves on through
                    // onTr87Ended.
                    tr87Call.Terminate();
                    break;
                case MyRegistrationState.DisconnectingTR87:
                    // start sees DisconnectingTR87 here, so the fresh PBX account is treated as
                    // not saved.
                    start(MyRegistrationState.ConnectingFenleren, CardentialState.Fenleren);
                    break;
                case MyRegistrationState.ConnectingFenleren:
                    setState(MyRegistrationState.AfterFenleren);
                    // AfterFenleren starts no timeout; from here on only registration loss is
                    // handled.
                    notifyListeners(listener => listener.onLoginSuccsses());
                    break;
            }
        }

        public void onLoginStatusChanged(RegistrationState state, string message, ProxyConfig config)
        {
            MyRegistrationState current = registrationProcess.CurrentState;
            addLog("registration " + state + " (" + message + ") in state " + current);
            // Ok in any other state, such as a refresh in AfterFenleren, changes nothing.
            if (state == RegistrationState.Ok)
            {
                if (current == MyRegistrationState.ConnectingTR87 || current == MyRegistrationState.ConnectingFenleren)
                    next();
            }
            else if (current == MyRegistrationState.AfterFenleren)
            {
                // Once logged in, Failed, Cleared or None trigger a new registration; progress
                // states are ignored, and only the UI listener hears Reconnect.
                if (state == RegistrationState.Failed || state == RegistrationState.Cleared || state == RegistrationState.None)
                {
                    addLog("registration lost, registering again");
                    loginRegistrationUiListener?.onLoginFailedAsync(LoginError.Reconnect);
                    start(MyRegistrationState.ConnectingFenleren, CardentialState.Fenleren);
                }
            }
            else if (state == RegistrationState.Failed)
            {
                // A failure during a login step ends the attempt, with the error taken from the
                // engine's reason.
                fail(loginErrorOf(config.Error));
            }
        }

        private LoginError loginErrorOf(Reason reason)
        {
            switch (reason)
            {
                case Reason.Unauthorized:
                case Reason.Forbidden:
                case Reason.NotFound:
                    // Saved PBX credentials that the PBX no longer takes are dropped.
                    return isSavedAccount ? LoginError.ForcedStop : LoginError.InvalidCardentials;
                // Network-level failures are reported as timeouts; any other reason becomes
                // RegistrationFailed.
                case Reason.NoResponse:
                case Reason.IOError:
                    return LoginError.TimeOut;
                default:
                    return LoginError.RegistrationFailed;
            }
        }

        public void onTr87Invited()
        {
            // Guards against a repeated or late call event advancing the state twice.
            if (registrationProcess.CurrentState == MyRegistrationState.InviteTr87)
                next();
        }

        public void onTr87Ended()
        {
            // Dropped first, so the ended call is no longer matched by the listener.
            tr87Call = null;
            MyRegistrationState current = registrationProcess.CurrentState;
            if (current == MyRegistrationState.DisconnectingTR87)
                next();
            else if (current == MyRegistrationState.InviteTr87 || current == MyRegistrationState.gettingLoginInfo)
                fail(LoginError.RequestTerminated);
        }

        /// <summary>
        /// The PBX's answer to "loginInfo": the PBX account (saved) and its settings.
        /// </summary>
        public void onTr87ConnectionInfoResponse(InfoMessage infoMessage)
        {
            // A reply arriving after a timeout or failure is ignored.
            if (registrationProcess.CurrentState != MyRegistrationState.gettingLoginInfo)
                return;
            try
            {
                JObject response = FenlerenInfoService.readInfo(infoMessage);
                // A missing id casts to null, which differs from 1, so the message is ignored.
                if ((int?)response["id"] != LOGIN_INFO_REQUEST_ID)
                    return;
                LoginInfo pbxAccount = response.ToObject<LoginInfo>();
                // An "err" field or an account that fails validation both end the login with
                // InfoFailed.
                if ((string)response["err"] != null || !new AppLinkHelper().isValid(pbxAccount))
                {
                    fail(LoginError.InfoFailed);
                    return;
                }
                // Saved before next, because next hangs up and start then loads the PBX account
                // from storage.
                MyFileSystem.Instance.saveLoginCardential(pbxAccount, CardentialState.Fenleren);
                applyAccountSettings(response);
                next();
            }
            catch (Exception e)
            {
                // Any parse or conversion error counts as an unusable reply.
                addLog(e.ToString());
                fail(LoginError.InfoFailed);
            }
        }

        internal void applyAccountSettings(JObject loginInfo)
        {
            SharedData shared = SharedData.Instance;
            // A missing or null flag means not allowed.
            shared.smsSendAllowed = (bool?)loginInfo["smsSendAllowed"] ?? false;
            shared.whatsappAllowed = (bool?)loginInfo["whatsappAllowed"] ?? false;
            shared.isCollaborateAllowed = (bool?)loginInfo["isCollaborateAllowed"] ?? false;
            MyFileSystem.Instance.saveIsCollaborateAllowed(shared.isCollaborateAllowed);
            // A missing list becomes empty, never null.
            shared.problemReportEmailList = loginInfo["problemReportEmailList"]?.ToObject<List<string>>() ?? new List<string>();
        }

        internal static string tr87Uri(LoginInfo loginInfo)
        {
            SipAdress sip = loginInfo.sipAdresses[loginInfo.favoriteSipAdressIndex];
            return "sip:tr87@" + sip.ip + ":" + sip.port;
        }

        private void setState(MyRegistrationState state)
        {
            registrationProcess.CurrentState = state;
            // Captured so the timer can tell whether a later step has happened since.
            int step = ++stepNumber;
            // Integer progress against the last state; a state worth 3 with AfterFenleren worth 6
            // would report 50.
            int percent = (int)state * 100 / (int)MyRegistrationState.AfterFenleren;
            notifyListeners(listener => listener.onLoginLevelUp(percent, state));
            if (state == MyRegistrationState.BeforeTR87 || state == MyRegistrationState.AfterFenleren)
                return;
            Device.StartTimer(TimeSpan.FromSeconds(STEP_TIMEOUT_SECONDS), () =>
            {
                // Any later setState, including fail's own, changes stepNumber, so a stale timer
                // does nothing; returning false runs it once.
                if (step == stepNumber)
                    fail(LoginError.TimeOut);
                return false;
            });
        }

        private void fail(LoginError loginError)
        {
            addLog("login failed: " + loginError);
            clear();
            // BeforeTR87 starts no timer, so a failed attempt stays at rest until register is
            // called again.
            setState(MyRegistrationState.BeforeTR87);
            notifyListeners(listener => listener.onLoginFailedAsync(loginError));
        }

        /// <summary>
        /// Drops the TR87 call and every account from the engine.
        /// </summary>
        private void clear()
        {
            // Nulled before anything is removed, so events from the removed account and call no
            // longer match.
            proxyConfig = null;
            Call call = tr87Call;
            tr87Call = null;
            FenlerenInfoService.hangUp(call);
            Core core = LinphoneBase.Instance.linphoneCore;
            core.ClearProxyConfig();
            core.ClearAllAuthInfo();
        }

        /// <summary>
        /// The UI listener hears first, so on success the Login page has shown the main screen
        /// before App asks its questions.
        /// </summary>
        private void notifyListeners(Action<LoginRegistrationListener> action)
        {
            LoginRegistrationListener ui = loginRegistrationUiListener;
            LoginRegistrationListener app = loginRegistrationListener;
            // If both fields hold the same listener it is told once; a listener that throws is
            // logged and does not stop the other.
            foreach (LoginRegistrationListener listener in new[] { ui, app == ui ? null : app })
            {
                try
                {
                    if (listener != null)
                        action(listener);
                }
                catch (Exception e)
                {
                    addLog(e.ToString());
                }
            }
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "LoginService");
        }
    }
}
