namespace LinphoneXamarin.Util
{
    public partial class MySendRequestHelper
    {
        /// <summary>
        /// A number outside the PBX (mobile, home, address-book number) and its kind, e.g. "mobile".
        /// My own contact lists its voice-mail number with the kind "VoiceMail".
        /// </summary>
        public class ExtNumber
        {
            public string number;
            public string type;
        }
    }
}
