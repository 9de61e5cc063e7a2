/*
 * Declares the listener for incoming info traffic, mostly passed as raw strings, with one callback
 * per kind, from TR87 subscription changes to collaboration offers and contact presence. Also
 * declares a listener for the end of info and image processing, the commands that drive that
 * process, and a listener for changes in its state.
 */
using System;
using System.Net.NetworkInformation;

namespace LinphoneXamarin.Entities
{
    public interface MyInfoListener
    {
        void onTr87subscribed();
        void onTr87terminated();
        void onInfoResponse(Linphone.InfoMessage infoMessage);
        void onInfoSubscribeResponse(string infoMessage);
        void onInfoSubscribeEvent(string infoMessage);
        void onInfoSubscribeMessage(string infoMessage);
        void onFavPresenceSubscribeEvent(string infoMessage);
        void onInfoFeatureButtonEvent(string infoMessage);
        void onESFCommandEvent(string infoMessage);

        void onStartCollaborationErr(string infoMessage);
        void onOffercollaborationRequest(string infoMessage);
        void onOffercollaborationStatus(string infoMessage);
        void onCollaborationCancledResponse(string infoMessage);
        void onMYContactPresenceChanged(String info);

    }

    public interface MyInfoProccessListener
    {
        void onInfoProccessFinished();
        void onImageProccessFinished();
    }

    /// <summary>
    /// Implicit values: StartAll 0, Continue 1, Repeat 2, Clear 3.
    /// </summary>
    public enum MyInfoProcessCommands{ StartAll , Continue , Repeat, Clear}

    public interface MyInfoProcessListener
    {
        void onMyInfoStateChanged(MyInfoProcessState state);
    }

}
