using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components.userControllers
{
    /// <summary>
    /// Contact search: its own entry (isSearchInput) or the text a dial pad gives (alias). Shows the
    /// directory's matches from the PBX and the matching address-book contacts; empty text shows
    /// nothing. A row tap calls the contact when actionType is Call; each row also offers its own
    /// actions.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySearch : ContentView, MySearchListener
    {
        public static readonly BindableProperty actionTypeProperty = BindableProperty.Create("actionType", typeof(ContactCellAction), typeof(MySearch), ContactCellAction.Default);

        public ICommand CallCommand { get; set; }
        public ICommand ContactinfoCommand { get; set; }
        public ICommand MessageCommand { get; set; }
        public ICommand SMSCommand { get; set; }
        public ICommand WhatsappCommand { get; set; }
        public ICommand ScrollCommand { get; set; }
        public bool shuoldNotifyScrolling { get; set; } = true;
        private string text = "";

        public MySearch()
        {
            InitializeComponent();
            resultsList.Scrolled += (s, e) =>
            {
                if (shuoldNotifyScrolling)
                    ScrollCommand?.Execute(true);
            };
        }

        public string alias
        {
            get { return text; }
            set { searchFor(value); }
        }

        public bool isSearchInput
        {
            get { return inputFrame.IsVisible; }
            set
            {
                inputFrame.IsVisible = value;
                if (value)
                    searchEntry.Focus();
            }
        }

        private void onTextChanged(object sender, TextChangedEventArgs e)
        {
            searchFor(e.NewTextValue);
        }

        private void searchFor(string value)
        {
            text = (value ?? "").Trim();
            show();
            if (text.Length > 0)
                FenlerenInfoService.Instance.search(text, this);
        }

        public void onSearchResponse(List<Contact> contacts)
        {
            show();
        }

        public void onSearchResponse(Contact contact)
        {
            show();
        }

        /// <summary>
        /// The PBX's answers join the known contacts, so the rows are the known contacts that match
        /// the current text: directory ones first, then the address book.
        /// </summary>
        private void show()
        {
            resultsList.ItemsSource = text.Length == 0 ? new List<Contact>() : ContactService.Instance.allContacts.Where(matches)
                .OrderBy(c => c.type == ContactType.PhoneBook).ThenBy(c => c.displayName).ToList();
        }

        private bool matches(Contact c)
        {
            string number = ContactService.normalize(text);
            return (c.displayName ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                || number.Length > 0 && c.allAliases.Append(c.primaryAlias).Concat(c.allExternalAliases.Select(n => n.number))
                    .Any(a => ContactService.normalize(a).Contains(number));
        }

        private void onItemTapped(object sender, ItemTappedEventArgs e)
        {
            Contact c = (Contact)e.Item;
            if ((ContactCellAction)GetValue(actionTypeProperty) == ContactCellAction.Call)
                CallCommand?.Execute(new[] { c.primaryAlias, c.userName ?? "", "False", c.displayName });
        }
    }
}
