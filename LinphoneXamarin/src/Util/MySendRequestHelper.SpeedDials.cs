namespace LinphoneXamarin.Util
{
    public partial class MySendRequestHelper
    {
        /// <summary>
        /// The PBX's answer to getPersonalCollabLink: the user's personal meeting link.
        /// </summary>
        public class PersonalLinkRootobjectResponse
        {
            public string link { get; set; }
        }
    }
}
