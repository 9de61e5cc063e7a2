/*
 * Passes a Linphone registration state, a message and the proxy configuration to the listener.
 */
namespace LinphoneXamarin.Entities
{
    public interface LinphoneRegistrationListener
    {
        void onLoginStatusChanged(Linphone.RegistrationState state, string message, Linphone.ProxyConfig config);
    }
    
}
