/*
 * Contacts are built from separate fields or from a saved BaseContact; both routes run the main
 * constructor, which replaces null lists with empty ones and loads the photo. Presence, favourite
 * flag and image change through setters that raise PropertyChanged with their own names, supplied
 * by CallerMemberName. Because hasImage is computed from the image, the image setter raises it as
 * well.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using static LinphoneXamarin.Util.MySendRequestHelper;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// A contact as the pages show it: a PBX user or group, or an address-book entry. Presence,
    /// favourite flag and photo raise PropertyChanged so lists follow them in place. The photo is
    /// the one saved under the user name (MyFileSystem.saveUserIdImage).
    /// </summary>
    public class Contact : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Contact(string userName, string primaryAlias, string displayName, string department, List<string> allAliases,
            List<ExtNumber> allExternalAliases, long imageSignature, ContactType type, Presence presenceStatus)
        {
            this.userName = userName;
            this.primaryAlias = primaryAlias;
            this.displayName = displayName;
            this.department = department;
            // A null list becomes an empty one, so callers can enumerate without checks; a list
            // that is passed is stored as given.
            this.allAliases = allAliases ?? new List<string>();
            this.allExternalAliases = allExternalAliases ?? new List<ExtNumber>();
            this.imageSignature = imageSignature;
            this.type = type;
            // The backing field is set directly, so building a contact raises no presence event.
            this._presenceStatus = presenceStatus;
            reloadImage();
        }

        /// <summary>
        /// Fields the main constructor does not take are set afterwards; _isFav goes straight to
        /// its field, so no event fires.
        /// </summary>
        public Contact(BaseContact c) : this(c.userName, c.primaryAlias, c.displayName, c.department, c.allAliases,
            c.allExternalAliases, c.imageSignature, c.type, c.presenceStatus)
        {
            _isFav = c.isFav;
            description = c.description;
            company = c.company;
            homeAddress = c.homeAddress;
            phonebook = c.phonebook;
            email = c.email;
        }

        public string userName { get; set; }
        public string primaryAlias { get; set; }
        public string displayName { get; set; }
        public List<string> allAliases { get; set; }
        public List<ExtNumber> allExternalAliases { get; set; }
        public long imageSignature { get; set; }
        public ContactType type { get; set; }
        public string description { get; set; }
        public string department { get; set; }
        public string company { get; set; }
        public string homeAddress { get; set; }
        public string phonebook { get; set; }
        public string email { get; set; }

        private Presence _presenceStatus;
        public Presence presenceStatus
        {
            get { return _presenceStatus; }
            set { _presenceStatus = value; changed(); }
        }

        private bool _isFav;
        public bool isFav
        {
            get { return _isFav; }
            set { _isFav = value; changed(); }
        }

        private ImageSource _image;
        public ImageSource image
        {
            get { return _image; }
            // hasImage has no setter of its own; without this second notice, bindings on it would
            // keep the old value.
            set { _image = value; changed(); changed(nameof(hasImage)); }
        }

        public bool hasImage { get { return _image != null; } }

        /// <summary>
        /// Takes the saved photo again, after ImgService has stored a new one.
        /// </summary>
        public void reloadImage()
        {
            // Without a user name there is nothing to look up: image becomes null and hasImage
            // false.
            image = string.IsNullOrEmpty(userName) ? null : MyFileSystem.Instance.loadUserIdImage(userName);
        }

        /// <summary>
        /// name is the calling property's name, e.g. "isFav" when called from that setter.
        /// </summary>
        private void changed([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
