using System.Collections.Generic;
using static LinphoneXamarin.Util.MySendRequestHelper;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// The plain form of a contact: what the PBX's answers carry, what App.OnSleep writes to
    /// "my_contacts" and "my_contact" and ContactService reads back on the next start. Contact
    /// carries the same data plus its photo.
    /// </summary>
    public class BaseContact
    {
        public string userName;
        public string primaryAlias;
        public string displayName;
        public List<string> allAliases = new List<string>();
        public List<ExtNumber> allExternalAliases = new List<ExtNumber>();
        public long imageSignature;
        public ContactType type;
        public Presence presenceStatus = Presence.NONE;
        public bool isFav;
        public string description;
        public string department;
        public string company;
        public string homeAddress;
        public string phonebook;
        public string email;
    }
}
