/*
 * Declares, within the partial MainPage class, a nested enum with three explicitly numbered
 * values: DialPad, Conference and Default.
 */
using Xamarin.Forms.Xaml;
using LinphoneXamarin.styles;
using Xamarin.Forms;
using Android.Media;
using Android.Telephony;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using Xamarin.Essentials;
using ImageCircle.Forms.Plugin.Abstractions;
using System.Xml.Serialization;
namespace LinphoneXamarin.components
{
    public partial class MainPage : GradientView, CallsListener, MyConferenceCallListener, UIVideoListener, MYAudioListener, ICollabAlertListener, LoginRegistrationListener, UIMessageListener
    {
        /// <summary>
        /// Casting the int 0, 1 or 2 yields DialPad, Conference or Default.
        /// </summary>
        public enum ActionBarComponent
        {
            /// <summary>
            /// DialPad is 0, so an unset field of this type holds DialPad, not Default.
            /// </summary>
            DialPad = 0,
            Conference = 1,
            Default = 2
        }
    }
}
