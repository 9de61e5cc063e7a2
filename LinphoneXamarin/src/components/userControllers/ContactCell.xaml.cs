/*
 * Draws one contact row from bindable properties and turns taps into commands. Every property
 * change runs update, which sets the initials, presence dot, presence text and star from the
 * current values. A tap on the name builds an action sheet from the commands that are set and
 * allowed, then runs the chosen one. A tap on the star asks ContactService to toggle the
 * favourite: by primary alias for a group, by user name otherwise.
 */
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
    /// One contact row: photo or initials with the presence dot, name, alias, presence and the
    /// favourite star. Tapping the name offers what the given commands (and, for SMS and WhatsApp, the
    /// account) allow: call, video, message, SMS, WhatsApp, contact info. The star toggles the
    /// favourite on the PBX.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactCell : ViewCell
    {
        /// <summary>
        /// With the defaults (Unknown type, no image, not favourite, Presence.NONE), the row shows
        /// initials but no star and no presence dot until values are bound.
        /// </summary>
        public static readonly BindableProperty contactTypeProperty = BindableProperty.Create(nameof(contactType), typeof(ContactType), typeof(ContactCell), ContactType.Unknown);
        public static readonly BindableProperty displayNameProperty = BindableProperty.Create(nameof(displayName), typeof(string), typeof(ContactCell), "");
        public static readonly BindableProperty userNameProperty = BindableProperty.Create(nameof(userName), typeof(string), typeof(ContactCell), "");
        public static readonly BindableProperty primaryAliasProperty = BindableProperty.Create(nameof(primaryAlias), typeof(string), typeof(ContactCell), "");
        public static readonly BindableProperty hasImageProperty = BindableProperty.Create(nameof(hasImage), typeof(bool), typeof(ContactCell), false);
        public static readonly BindableProperty imageProperty = BindableProperty.Create(nameof(image), typeof(ImageSource), typeof(ContactCell), null);
        public static readonly BindableProperty isFavProperty = BindableProperty.Create(nameof(isFav), typeof(bool), typeof(ContactCell), false);
        public static readonly BindableProperty presenceProperty = BindableProperty.Create(nameof(presence), typeof(Presence), typeof(ContactCell), Presence.NONE);
        /// <summary>
        /// The command properties have no default; a null command drops its entry from the action
        /// sheet.
        /// </summary>
        public static readonly BindableProperty CallCommandProperty = BindableProperty.Create(nameof(CallCommand), typeof(ICommand), typeof(ContactCell));
        public static readonly BindableProperty ContactInfoCommandProperty = BindableProperty.Create(nameof(ContactInfoCommand), typeof(ICommand), typeof(ContactCell));
        public static readonly BindableProperty MessageCommandProperty = BindableProperty.Create(nameof(MessageCommand), typeof(ICommand), typeof(ContactCell));
        public static readonly BindableProperty SMSCommandProperty = BindableProperty.Create(nameof(SMSCommand), typeof(ICommand), typeof(ContactCell));
        public static readonly BindableProperty WhatsappCommandProperty = BindableProperty.Create(nameof(WhatsappCommand), typeof(ICommand), typeof(ContactCell));

        /// <summary>
        /// Each wrapper stores its value in the bindable property, so a changed value from code or
        /// a binding raises OnPropertyChanged and refreshes the row.
        /// </summary>
        public ContactType contactType { get { return (ContactType)GetValue(contactTypeProperty); } set { SetValue(contactTypeProperty, value); } }
        public string displayName { get { return (string)GetValue(displayNameProperty); } set { SetValue(displayNameProperty, value); } }
        public string userName { get { return (string)GetValue(userNameProperty); } set { SetValue(userNameProperty, value); } }
        public string primaryAlias { get { return (string)GetValue(primaryAliasProperty); } set { SetValue(primaryAliasProperty, value); } }
        public bool hasImage { get { return (bool)GetValue(hasImageProperty); } set { SetValue(hasImageProperty, value); } }
        public ImageSource image { get { return (ImageSource)GetValue(imageProperty); } set { SetValue(imageProperty, value); } }
        public bool isFav { get { return (bool)GetValue(isFavProperty); } set { SetValue(isFavProperty, value); } }
        public Presence presence { get { return (Presence)GetValue(presenceProperty); } set { SetValue(presenceProperty, value); } }
        public ICommand CallCommand { get { return (ICommand)GetValue(CallCommandProperty); } set { SetValue(CallCommandProperty, value); } }
        public ICommand ContactInfoCommand { get { return (ICommand)GetValue(ContactInfoCommandProperty); } set { SetValue(ContactInfoCommandProperty, value); } }
        public ICommand MessageCommand { get { return (ICommand)GetValue(MessageCommandProperty); } set { SetValue(MessageCommandProperty, value); } }
        public ICommand SMSCommand { get { return (ICommand)GetValue(SMSCommandProperty); } set { SetValue(SMSCommandProperty, value); } }
        public ICommand WhatsappCommand { get { return (ICommand)GetValue(WhatsappCommandProperty); } set { SetValue(WhatsappCommandProperty, value); } }

        public ContactCell()
        {
            // This must run before update, which reads the named elements.
            InitializeComponent();
            details.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(onActions) });
            favBtn.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(onFavTapped) });
            // The first update shows the defaults before any binding has set a value.
            update();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // initials is null until InitializeComponent has assigned the named elements, so
            // changes raised before then are skipped; the constructor's update covers them.
            if (initials != null)
                update();
        }

        private void update()
        {
            // Only Fenleren contacts count as users: a Group row gets the star but no presence dot
            // or text.
            bool isUser = contactType == ContactType.Fenleren;
            initials.IsVisible = !hasImage;
            // The dot's colour is set even while the dot is hidden, so it is right once presence
            // leaves NONE.
            presenceDot.IsVisible = isUser && presence != Presence.NONE;
            presenceDot.Color = MyContanctVM.presenceColor(presence);
            presenceLbl.Text = isUser ? MyContanctVM.presenceText(presence) : "";
            favBtn.IsVisible = isUser || contactType == ContactType.Group;
            // A favourite gets the gold star (RGB 255, 209, 4); otherwise the star is dim grey.
            favBtn.TextColor = isFav ? Color.FromRgb(255, 209, 4) : Color.DimGray;
        }

        private void onFavTapped()
        {
            // A group is toggled by its primary alias with the flag true; every other type by user
            // name with false.
            if (contactType == ContactType.Group)
                ContactService.Instance.toggleContactFavStatus(primaryAlias, true);
            else
                ContactService.Instance.toggleContactFavStatus(userName, false);
        }

        /// <summary>
        /// The command arguments are the ones the pages read: call = address, user name, "True" for
        /// video, display name; message, SMS and WhatsApp = address, display name; info = user name
        /// (an address-book contact, which has none, is named by its number).
        /// </summary>
        private async void onActions()
        {
            // Each entry holds a label, a command (null when the type or account does not allow
            // it) and its argument. Where then drops the null commands: an address-book contact
            // with every command set, SMS allowed and WhatsApp not gives Call, SMS and Contact
            // Info. Call passes userName ?? "" so the array has no null user name; Video Call can
            // pass userName as it is, since it exists only for users.
            bool isUser = contactType == ContactType.Fenleren;
            var actions = new List<(string, ICommand, object)>
            {
                ("Call", CallCommand, new[] { primaryAlias, userName ?? "", "False", displayName }),
                ("Video Call", isUser ? CallCommand : null, new[] { primaryAlias, userName, "True", displayName }),
                ("Message", isUser ? MessageCommand : null, new[] { primaryAlias, displayName }),
                ("SMS", SharedData.Instance.smsSendAllowed ? SMSCommand : null, new[] { primaryAlias, displayName }),
                ("WhatsApp", SharedData.Instance.whatsappAllowed ? WhatsappCommand : null, new[] { primaryAlias, displayName }),
                ("Contact Info", ContactInfoCommand, string.IsNullOrEmpty(userName) ? primaryAlias : userName),
            }.Where(a => a.Item2 != null).ToList();
            // The sheet gives back the tapped label. Cancel matches no action label, so nothing
            // runs.
            string choice = await Application.Current.MainPage.DisplayActionSheet(displayName, "Cancel", null, actions.Select(a => a.Item1).ToArray());
            // Labels are unique, so at most one command runs, and only if CanExecute accepts the
            // same argument.
            foreach (var (text, command, arg) in actions)
                if (text == choice && command.CanExecute(arg))
                    command.Execute(arg);
        }
    }
}
