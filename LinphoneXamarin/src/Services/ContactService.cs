using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using static LinphoneXamarin.Util.MySendRequestHelper;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The contacts the app knows: PBX users and groups met in favourites and searches, the phone's
    /// address book, and my own contact. Saved ones (App.OnSleep) are shown until the PBX answers.
    /// </summary>
    public sealed class ContactService
    {
        private static ContactService instance = null;
        private static readonly object padlock = new object();
        public const string VOICE_MAIL = "VoiceMail";

        public static ContactService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                        instance = new ContactService();
                    return instance;
                }
            }
        }

        public List<Contact> allContacts = new List<Contact>();
        public Contact myContact;
        public FavListener favListener;
        public ISDKContactListener sDKContactListener;
        internal bool phoneBookRequested;

        public void resetMyContact()
        {
            myContact = new Contact("", "", "", "", null, null, 0, ContactType.Fenleren, Presence.NONE);
            FenlerenInfoService.Instance.myContactListener?.onMyInfoChanged(true);
        }

        /// <summary>
        /// Takes the contacts and my contact saved when the app last went to the background.
        /// </summary>
        public void loadContact()
        {
            MyFileSystem fs = MyFileSystem.Instance;
            List<BaseContact> saved = fs.loadContacts();
            if (saved != null)
                allContacts = saved.Select(c => new Contact(c)).ToList();
            try
            {
                BaseContact me = fs.loadMyContact();
                if (me != null)
                    myContact = new Contact(me);
            }
            catch (Exception e)
            {
                addLog("loadMyContact: " + e);
            }
            addLog("loadContact(): " + allContacts.Count);
            FenlerenInfoService.Instance.myContactListener?.onMyInfoChanged(true);
            favListener?.onFavListChanged();
        }

        /// <summary>
        /// My voice-mail number (my contact's external number of kind VoiceMail) becomes a group
        /// contact, so calls with it show as voice mail.
        /// </summary>
        public void setMyVoiceMailGroup()
        {
            allContacts.RemoveAll(c => c.type == ContactType.Group && c.userName == VOICE_MAIL);
            ExtNumber vm = myContact?.allExternalAliases.FirstOrDefault(n => n.type == VOICE_MAIL);
            if (vm != null)
                allContacts.Add(new Contact(VOICE_MAIL, vm.number, "Voice Mail", "", null, null, 0, ContactType.Group, Presence.NONE));
        }

        /// <summary>
        /// Reads the phone's address book in the background, replaces the address-book contacts with
        /// it on the main thread and then tells sDKContactListener.
        /// </summary>
        public void getPhoneBookContacts()
        {
            phoneBookRequested = true;
            IContactService phone = DependencyService.Get<IContactService>();
            Task.Run(async () =>
            {
                List<PhoneBookContact> book = new List<PhoneBookContact>();
                try
                {
                    if (phone != null)
                        book = await phone.GetContactListAsync() ?? book;
                }
                catch (Exception e)
                {
                    addLog("getPhoneBookContacts: " + e);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    allContacts.RemoveAll(c => c.type == ContactType.PhoneBook);
                    foreach (PhoneBookContact p in book.Where(p => p.numbers != null && p.numbers.Count > 0))
                    {
                        Contact c = new Contact(null, p.numbers[0], p.displayName, "", null,
                            p.numbers.Select(n => new ExtNumber { number = n, type = "phone" }).ToList(), 0, ContactType.PhoneBook, Presence.NONE);
                        c.phonebook = p.id;
                        c.email = p.email;
                        allContacts.Add(c);
                    }
                    addLog("phone book contacts: " + book.Count);
                    sDKContactListener?.onSDKContactArrived();
                });
            });
        }

        /// <summary>
        /// Finds the contact that has the alias as its primary alias, another alias or an external
        /// number (punctuation ignored). PBX contacts win over address-book ones.
        /// </summary>
        public Contact getContactByAlias(string alias)
        {
            string key = normalize(alias);
            if (key.Length == 0)
                return null;
            return allContacts.OrderBy(c => c.type == ContactType.PhoneBook).FirstOrDefault(c =>
                normalize(c.primaryAlias) == key || c.allAliases.Any(a => normalize(a) == key)
                || c.allExternalAliases.Any(n => normalize(n.number) == key));
        }

        public static string normalize(string number)
        {
            return new string((number ?? "").Where(ch => char.IsLetterOrDigit(ch) || ch == '+' || ch == '*' || ch == '#').ToArray());
        }

        public Task<List<Contact>> getAllFavAsync()
        {
            return Task.FromResult(allContacts.Where(c => c.isFav).OrderBy(c => c.displayName).ToList());
        }

        /// <summary>
        /// A group is named by its alias (isGroup true), a user by its user name. The PBX is asked to
        /// flip the current state; the favourites are fetched again once it agrees.
        /// </summary>
        public void toggleContactFavStatus(string aliasOrUserName, bool isGroup)
        {
            Contact contact = isGroup ? getContactByAlias(aliasOrUserName) : allContacts.Find(c => c.type != ContactType.PhoneBook && c.userName == aliasOrUserName);
            bool fav = !(contact?.isFav ?? false);
            addLog("toggleContactFavStatus " + aliasOrUserName + " to " + fav);
            FenlerenInfoService.Instance.setFavorite(aliasOrUserName, isGroup, fav, () =>
            {
                if (contact != null)
                    contact.isFav = fav;
                FenlerenInfoService.Instance.getFavorites(false);
            });
        }

        /// <summary>
        /// Merges a contact the PBX sent into the known ones. A changed image signature drops the
        /// saved photo so ImgService fetches the new one.
        /// </summary>
        internal Contact updateContact(BaseContact b)
        {
            Contact c = b.type == ContactType.Group ? allContacts.Find(x => x.type == ContactType.Group && x.primaryAlias == b.primaryAlias)
                : allContacts.Find(x => x.type != ContactType.PhoneBook && x.userName == b.userName);
            if (c != null && c.imageSignature == b.imageSignature)
                copy(b, c);
            else
            {
                if (!string.IsNullOrEmpty(b.userName))
                    MyFileSystem.Instance.deleteUserIdImage(new List<string> { b.userName });
                if (c != null)
                    allContacts.Remove(c);
                allContacts.Add(c = new Contact(b));
            }
            return c;
        }

        /// <summary>
        /// Keeps the object the lists already show and gives it the new data.
        /// </summary>
        private static void copy(BaseContact from, Contact to)
        {
            to.primaryAlias = from.primaryAlias;
            to.displayName = from.displayName;
            to.allAliases = from.allAliases ?? new List<string>();
            to.allExternalAliases = from.allExternalAliases ?? new List<ExtNumber>();
            to.department = from.department;
            to.email = from.email;
            to.company = from.company;
            to.description = from.description;
            to.homeAddress = from.homeAddress;
            to.presenceStatus = from.presenceStatus;
            to.isFav = from.isFav;
        }

        internal void setMyContact(BaseContact b)
        {
            if (myContact == null || myContact.userName != b.userName || myContact.imageSignature != b.imageSignature)
                MyFileSystem.Instance.deleteUserIdImage(new List<string> { b.userName });
            myContact = new Contact(b);
            setMyVoiceMailGroup();
        }

        internal void setFavorites(List<BaseContact> favorites)
        {
            List<Contact> favs = favorites.Select(updateContact).ToList();
            foreach (Contact c in allContacts)
                c.isFav = favs.Contains(c);
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "ContactService");
        }
    }
}
