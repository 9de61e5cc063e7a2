namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// Declared in login step order; implicit values run from BeforeTR87 at 0 to AfterFenleren at 6.
    /// </summary>
    public enum MyRegistrationState { 
    BeforeTR87 ,ConnectingTR87,InviteTr87,gettingLoginInfo,DisconnectingTR87  ,ConnectingFenleren,AfterFenleren }

    public enum RegisterCommands { StartAll , Repeat , StartFenleren, Continue, Clear, End}

    public interface MyRegistrationListener
    {
        void onMyRegistrationStateChanged(MyRegistrationState state);
    }
}
