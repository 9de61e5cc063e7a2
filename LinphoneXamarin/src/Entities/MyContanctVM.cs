/*
 * Every property is read from ContactService.myContact on each access, so the bar never holds a
 * copy. onMyInfoChanged reloads the photo only when asked, then announces all three properties so
 * bindings read them again.
 */
using System.ComponentModel;
using LinphoneXamarin.Services;
using Xamarin.Forms;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// The top bar's view of my own contact: photo, presence colour and presence text. The newest
    /// instance is the info service's myContactListener, so changes of my contact reach the bar.
    /// </summary>
    public class MyContanctVM : MyContactListener, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public MyContanctVM()
        {
            // Each new instance replaces the previous listener, so only the newest gets updates.
            FenlerenInfoService.Instance.myContactListener = this;
        }

        public ImageSource myImage { get { return ContactService.Instance.myContact?.image; } }
        public Color myStatuscolor { get { return presenceColor(myPresence); } }
        public string myStatusText { get { return presenceText(myPresence); } }

        /// <summary>
        /// While there is no contact, the presence is NONE, which gives empty text and a
        /// transparent colour.
        /// </summary>
        private Presence myPresence { get { return ContactService.Instance.myContact?.presenceStatus ?? Presence.NONE; } }

        public void onMyInfoChanged(bool includeImage)
        {
            if (includeImage)
                ContactService.Instance.myContact?.reloadImage();
            // All three are announced even if only presence changed.
            foreach (string name in new[] { nameof(myImage), nameof(myStatuscolor), nameof(myStatusText) })
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public static string presenceText(Presence presence)
        {
            switch (presence)
            {
                case Presence.ONLINE: return "Online";
                case Presence.OFFLINE: return "Offline";
                case Presence.BUSY: return "Busy";
                // This text comes from the language resources that MySettings.loadlangResources
                // loads, so it follows the chosen language; the other texts are fixed.
                case Presence.DND: return (string)Application.Current.Resources["doNotDisturb"];
                case Presence.MEETING: return "In a Meeting";
                default: return "";
            }
        }

        public static Color presenceColor(Presence presence)
        {
            switch (presence)
            {
                case Presence.ONLINE: return Color.LightGreen;
                // Busy and In a Meeting share orange; only the text tells them apart.
                case Presence.BUSY:
                case Presence.MEETING: return Color.Orange;
                case Presence.DND: return Color.Red;
                case Presence.OFFLINE: return Color.DarkGray;
                default: return Color.Transparent;
            }
        }
    }
}
