using System.Collections.Generic;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// One account's login details, saved as JSON by MyFileSystem.saveLoginCardential. The TR87
    /// details come from the provisioning QR or the sign-up link; the PBX account comes from the
    /// PBX's "loginInfo" answer. The account registers at sipAdresses[favoriteSipAdressIndex].
    /// </summary>
    public class LoginInfo
    {
        public string userName;
        public string password;
        public List<SipAdress> sipAdresses;
        public int favoriteSipAdressIndex;
        public string fenlerenVersion;
    }

    public class SipAdress
    {
        public string ip;
        public int port;
    }
}
