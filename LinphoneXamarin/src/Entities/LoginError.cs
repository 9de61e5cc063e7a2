/*
 * Declares login failure kinds, with implicit values from TimeOut at 0 to Unknown at 10. Also
 * declares a listener for awaitable failure, success, progress as a percentage with the
 * registration step, and auto-login requests.
 */
using System.Threading.Tasks;

namespace LinphoneXamarin.Entities
{
    public enum LoginError { 
        TimeOut, RestartLogin ,Exp,RegistrationFailed,RequestTerminated,InfoFailed, InvalidCardentials
        , InvalidDomain , ForcedStop ,Reconnect, Unknown
}

    public interface LoginRegistrationListener
    {
        Task onLoginFailedAsync(LoginError loginError);
        void onLoginSuccsses();
        void onLoginLevelUp(int precent, MyRegistrationState registrationState);
        void onAutoLoginRequest();
    }
}
