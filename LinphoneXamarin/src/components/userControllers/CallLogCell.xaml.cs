/*
 * Shows one call-log entry as a list cell, with its values supplied through bindable properties
 * that XAML bindings set. Taps on the star go to the shared ContactService singleton, the call
 * handler goes to CallService, and the message handler goes to a command bound by the parent page.
 * OnPropertyChanged restyles the presence badge and the star when presence or isFav change, and
 * the star's visibility is set each time the cell appears. The constructor calls
 * InitializeComponent before it touches favBtn, because the named elements only exist once the
 * XAML is loaded.
 */
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using LinphoneXamarin.Services;
using System;
using System.Windows.Input;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CallLogCell : ViewCell
	{
		/// <summary>
		/// Both services are taken from their Instance singletons in the constructor, so every cell
		/// shares the same service objects.
		/// </summary>
		ContactService contactService;
		CallService callService;

		public static readonly BindableProperty ContactInfoCommandProperty = BindableProperty.Create(nameof(ContactInfoCommand), typeof(ICommand), typeof(CallLogCell), null, BindingMode.OneWay);

		
		public ICommand ContactInfoCommand
		{
			get { return (ICommand)GetValue(ContactInfoCommandProperty); }
			set { SetValue(ContactInfoCommandProperty, value); }
		}

		/// <summary>
		/// Does nothing for a null command. CanExecute is asked with null rather than with val, so
		/// a command whose CanExecute inspects its parameter sees null here.
		/// </summary>
		public static void Execute(ICommand command, string val)
		{
			if (command == null)
				return;

			if (command.CanExecute(null))
				command.Execute(val);
		}

		public CallLogCell()
		{
			this.InitializeComponent();
			this.contactService = ContactService.Instance;
			this.callService = CallService.Instance;
			// The star only asks the service to toggle and never sets isFav itself, so its color
			// changes only when the bound isFav value changes.
			this.favBtn.GestureRecognizers.Add(new TapGestureRecognizer {
				Command = new Command(()=>{
					this.onToggleContactFavStatus();
				})
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The flags are tested bitwise; Unknown is 0 and adds no bit, so only Fenleren and
			// External contacts show the star, and Unknown, PhoneBook, Group and None hide it. This
			// runs only when the cell appears, so a later change to contactType takes effect on the
			// next appearance.
			this.favBtn.IsVisible = (this.contactType & (ContactType.Fenleren | ContactType.Unknown | ContactType.External)) != 0;
		}

		/// <summary>
		/// doMessage's string[] argument binds to this overload, because an array converts to
		/// object but not to string.
		/// </summary>
		public static void Execute(ICommand command, object val)
		{
			if (command == null)
				return;

			if (command.CanExecute(null))
				command.Execute(val);
		}

		public static readonly BindableProperty MessageCommandProperty = BindableProperty.Create(nameof(MessageCommand), typeof(ICommand), typeof(CallLogCell), null, BindingMode.OneWay);

		public ICommand MessageCommand
		{
			get { return (ICommand)GetValue(MessageCommandProperty); }
			set { SetValue(MessageCommandProperty, value); }
		}

		public static readonly BindableProperty contactTypeProperty =
			 BindableProperty.Create("contactType", typeof(ContactType), typeof(CallLogCell), ContactType.Unknown);
		public ContactType contactType
		{
			get { return (ContactType)GetValue(contactTypeProperty); }
			set { SetValue(contactTypeProperty, value); }
		}

		public static readonly BindableProperty presenceProperty =
				BindableProperty.Create("presence", typeof(Presence), typeof(CallLogCell), Presence.NONE);
		public Presence presence
		{
			get { return (Presence)GetValue(presenceProperty); }
			set { SetValue(presenceProperty, value); }
		}

		public static readonly BindableProperty hasImageProperty =
			 BindableProperty.Create("hasImage", typeof(bool), typeof(CallLogCell), true);
		public bool hasImage
		{
			get { return (bool)GetValue(hasImageProperty); }
			set { SetValue(hasImageProperty, value); }
		}

		public static readonly BindableProperty isFavProperty =
				BindableProperty.Create("isFav", typeof(bool), typeof(CallLogCell), false);
		public bool isFav
		{
			get { return (bool)GetValue(isFavProperty); }
			set { SetValue(isFavProperty, value); }
		}

		public static readonly BindableProperty isRecordedProperty =
				BindableProperty.Create("isRecorded", typeof(bool), typeof(CallLogCell), false);

		public bool isRecorded
		{
			get { return (bool)GetValue(isRecordedProperty); }
			set { SetValue(isRecordedProperty, value); }
		}

		public ImageSource image
		{
			get {return (ImageSource)GetValue(imageProperty);}
			set { SetValue(imageProperty, value);}
		}

		public static readonly BindableProperty imageProperty =
				BindableProperty.Create("image", typeof(ImageSource), typeof(CallLogCell), null);


		/// <summary>
		/// "aaa" is what the name label shows until a binding supplies displayName.
		/// </summary>
		public static readonly BindableProperty displayNameProperty =
			 BindableProperty.Create("displayName", typeof(string), typeof(CallLogCell), "aaa");

		public string displayName
		{
			get { return (string)GetValue(displayNameProperty); }
			set { SetValue(displayNameProperty, value); }
		}

		public static readonly BindableProperty userNameProperty =
			 BindableProperty.Create("userName", typeof(string), typeof(CallLogCell), "");

		public string userName
		{
			get { return (string)GetValue(userNameProperty); }
			set { SetValue(userNameProperty, value); }
		}

		public static readonly BindableProperty aliasProperty =
			 BindableProperty.Create("alias", typeof(string), typeof(CallLogCell), "");

		public string alias
		{
			get { return (string)GetValue(aliasProperty); }
			set { SetValue(aliasProperty, value); }
		}

		public void onMessageClicked(object sender, EventArgs args)
		{
			this.doMessage();
		}

		private void doMessage()
		{
			// The message command receives this array as object, with userName at index 0 and
			// displayName at index 1, and must read it in that order.
			String[] values = { userName, displayName }; 
			Execute(MessageCommand, values);
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			// These names must match the strings given to BindableProperty.Create. Presence is
			// restyled only when its value changes, so a cell left at the default NONE keeps
			// whatever styling the XAML gives the badge.
			if (propertyName == "presence")
				this.updatePresenceLabel();
			else if(propertyName == "isFav")
				this.favBtn.TextColor = (isFav ? Color.FromRgb(255, 209, 4) : Color.DimGray);
		}

		private void addLog(string message)
		{
			// Sends the same message to the debug file under the "CalllogCell" tag and to the
			// console.
			MyFileSystem.Instance.writeDebug(message, "CalllogCell");
			System.Console.WriteLine("cell222: " + message);
		}

		public void onToggleContactFavStatus()
		{
			// Group entries are keyed by alias with the flag true, and every other contact type is
			// keyed by userName with the flag false.
			if (this.contactType == ContactType.Group)
				this.contactService.toggleContactFavStatus(this.alias.ToString(), true);
			else
				this.contactService.toggleContactFavStatus(this.userName, false);
		}

		public void onCallClicked(object sender, EventArgs e)
		{
			// alias is passed first and userName second, with displayName supplied for the call.
			this.callService.callAsync(this.alias.ToString(), this.userName, false, this.displayName, false);
		}

		private void updatePresenceLabel()
		{ 
			// The busy label and border are reset on every call, so a previous BUSY or NONE state
			// does not carry over. Each case then sets only the background, and NONE also hides
			// the border. A presence value outside these cases keeps the previous background
			// color.
			this.presenceBusyLabel.IsVisible = false;
			this.presenceLabel.BorderColor = Color.White;
			this.presenceLabel.BorderWidth = 2;
			switch (this.presence)
			{
				case Presence.ONLINE:
					this.presenceLabel.BackgroundColor = Color.LightGreen;
					break;
				case Presence.OFFLINE:
					this.presenceLabel.BackgroundColor = Color.DarkGray;
					break;
				case Presence.BUSY:
					this.presenceBusyLabel.IsVisible = true;
					this.presenceLabel.BackgroundColor = Color.Orange;
					break;
				case Presence.MEETING:
					this.presenceLabel.BackgroundColor = Color.Orange;
					break;
				case Presence.DND:
					this.presenceLabel.BackgroundColor = Color.Red;
					break;
				case Presence.NONE:
					this.presenceLabel.BackgroundColor = Color.Transparent;
					this.presenceLabel.BorderColor = Color.Transparent;
					break;
			}
		}
	}
}
