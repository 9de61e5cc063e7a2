using System.Collections.Generic;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// An entry of the phone's address book, as IContactService gives it.
    /// </summary>
    public class PhoneBookContact
    {
        public string id;
        public string displayName;
        public List<string> numbers = new List<string>();
        public string email;
    }
}
