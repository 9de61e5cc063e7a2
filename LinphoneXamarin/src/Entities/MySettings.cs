using LinphoneXamarin.Util;
using Xamarin.Forms;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// The user's settings, saved as JSON in "my_settings". A new instance holds the defaults that
    /// App writes on the first launch of every version or build.
    /// </summary>
    public class MySettings
    {
        public Language lang = Language.ENGLISH;
        public DISPLAY_MODE displayMode = DISPLAY_MODE.DEFAULT;
        public float micGain = 0;
        public bool isRingSound = true;
        public bool isMessageSound = true;
        public bool showWIFIAlert = true;
        public bool IsSyncContacts = true;
        public bool shouldUploadAllcontacts = false;

        /// <summary>
        /// Puts the language file's strings into the application resources. FlowDirection is not a
        /// string in the file: it is stored as the enum value the pages and alerts unbox.
        /// </summary>
        public void loadlangResources()
        {
            ResourceDictionary resources = MyFileSystem.Instance.getResourceDictionary(lang);
            resources["FlowDirection"] = lang == Language.HEBREW ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            Application.Current.Resources = resources;
        }
    }
}
