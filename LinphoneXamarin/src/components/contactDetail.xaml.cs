/*
 * Shows one contact's details on a page. The contact is first sought among the known contacts by
 * user name, skipping address-book entries, then by alias; if neither finds it, the directory
 * search is asked and answers through onSearchResponse. The constructor and each answer call show,
 * which rebuilds every label from the current contact. Calls passed in are listed once, each as
 * its direction and time in the short "g" pattern.
 */
using System.Collections.Generic;
using System.Linq;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
    /// <summary>
    /// A contact's details: name, photo, presence, department, e-mail and numbers, and the calls
    /// with the contact when recents opens it. The contact is named by its user name (or, for an
    /// address-book contact, a number); one not known yet is looked up in the directory.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class contactDetail : ContentPage, MySearchListener
    {
        private readonly string userName;
        private Contact contact;

        public contactDetail(string userName) : this(userName, null)
        {
        }

        public contactDetail(string userName, List<MyCallInfo> calls)
        {
            InitializeComponent();
            this.userName = userName;
            ContactService cs = ContactService.Instance;
            // Address-book contacts never match by user name here, so they can be found only
            // through the alias lookup.
            contact = cs.allContacts.Find(c => c.type != ContactType.PhoneBook && c.userName == userName) ?? cs.getContactByAlias(userName);
            if (contact == null)
                FenlerenInfoService.Instance.search(userName, this);
            // This runs before any search answer, so an unknown contact first shows just the user
            // name as the title.
            show();
            callsTitle.IsVisible = calls != null && calls.Count > 0;
            foreach (MyCallInfo call in calls ?? new List<MyCallInfo>())
                callsList.Children.Add(new Label { Text = call.callDirection + "  " + TimeHelper.Instance.FromUnixTime(call.time).ToString("g") });
        }

        public void onSearchResponse(List<Contact> contacts)
        {
            // Find gives null when the answer has no contact with this exact user name, so such an
            // answer resets the page to the bare user name.
            contact = contacts.Find(c => c.userName == userName);
            show();
        }

        public void onSearchResponse(Contact contact)
        {
            // A single contact goes through the list path, so the same user-name check applies.
            onSearchResponse(new List<Contact> { contact });
        }

        private void show()
        {
            Title = contact?.displayName ?? userName;
            nameLbl.Text = Title;
            photo.Source = contact?.image;
            photo.IsVisible = contact?.hasImage ?? false;
            // A null contact fails the type test, so presenceStatus is never read from null.
            presenceLbl.Text = contact?.type == ContactType.Fenleren ? MyContanctVM.presenceText(contact.presenceStatus) : "";
            departmentLbl.Text = contact?.department;
            emailLbl.Text = contact?.email;
            // The list is cleared before the null return, so an answer with no match leaves no old
            // numbers.
            numbersList.Children.Clear();
            if (contact == null)
                return;
            // The primary alias comes first, and empty and repeated entries are dropped: primary
            // "201" with aliases "201", "", "305" gives 201, 305.
            foreach (string alias in contact.allAliases.Prepend(contact.primaryAlias).Where(a => !string.IsNullOrEmpty(a)).Distinct())
                numbersList.Children.Add(new Label { Text = alias });
            // An external number equal to the primary alias is skipped; any other shows as "type:
            // number".
            foreach (var ext in contact.allExternalAliases.Where(n => n.number != contact.primaryAlias))
                numbersList.Children.Add(new Label { Text = ext.type + ": " + ext.number });
        }
    }
}
